/*
 * Lets the user pick a naming style (custom text, by time, or by file name) and keeps the choice
 * in NameConfigHelper's static fields. The constructor loads the config from the current directory
 * and reflects it in the controls. Deactivation and closing copy the text box into _strCustom and
 * save. Confirm only sets _nNameStyle, so that value is written by the next Save from those
 * handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using System.IO.IsolatedStorage;

namespace GaldeTia.NameRule
{
    /// <summary>
    /// NameRule.xaml 的交互逻辑
    /// </summary>
    public partial class NameRule : System.Windows.Window
    {
        public NameRule()
        {
            InitializeComponent();
            this.Closed += new EventHandler(NameRule_Closed);
            this.Deactivated += new EventHandler(NameRule_Deactivated);

            // 载入配置文件
            GaldeTia.NameRule.NameConfigHelper.Load(System.IO.Directory.GetCurrentDirectory());

            // _nNameStyle values 1, 2 and 3 map to the three radio buttons; any other value leaves
            // this code checking none of them.
            txtCustomizeName.Text = GaldeTia.NameRule.NameConfigHelper._strCustom;
            if (GaldeTia.NameRule.NameConfigHelper._nNameStyle == 1)
            {
                rbCustomize.IsChecked = true;
            }
            else if (GaldeTia.NameRule.NameConfigHelper._nNameStyle == 2)
            {
                rbNamingByTime.IsChecked = true;
            }
            else if (GaldeTia.NameRule.NameConfigHelper._nNameStyle == 3)
            {
                rbFileName.IsChecked = true;
            }
        }

        /// <summary>
        /// Saves typed text whenever the window loses focus, even if Confirm was never pressed; the
        /// naming style is left as it was.
        /// </summary>
        void NameRule_Deactivated(object sender, EventArgs e)
        {
            GaldeTia.NameRule.NameConfigHelper._strCustom = txtCustomizeName.Text;
            GaldeTia.NameRule.NameConfigHelper.Save(System.IO.Directory.GetCurrentDirectory());
        }

        void NameRule_Closed(object sender, EventArgs e)
        {
            GaldeTia.NameRule.NameConfigHelper._strCustom = txtCustomizeName.Text;
            GaldeTia.NameRule.NameConfigHelper.Save(System.IO.Directory.GetCurrentDirectory());
        }


        #region 移动窗口
        /// <summary>
        /// 拖动界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridTitle_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();//无边窗口拖动
        }
        #endregion

        #region 关闭窗口
        private void btnCloseWindow_Click(object sender, RoutedEventArgs e)
        {
            // Hide keeps the window instance alive and does not raise Closed, so the close-time
            // save does not run here.
            this.Hide();
        }
        #endregion

        #region 取消按钮
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }
        #endregion

        #region 确定按钮
        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so comparing with true treats null as unchecked.
            if (true == rbCustomize.IsChecked)
            {
                // An empty custom name shows a message and returns, keeping the window open and
                // the stored style unchanged.
                if ("" == txtCustomizeName.Text)
                {
                    System.Windows.MessageBox.Show(System.Windows.Application.Current.Resources["string_Nimoscan2013_MessageBoxInfo_NoImageName"] as string,
                       System.Windows.Application.Current.Resources["string_Nimoscan2013_Software_Name"] as string, MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }
                GaldeTia.NameRule.NameConfigHelper._nNameStyle = 1;
            }
            if (true == rbNamingByTime.IsChecked)
            {
                GaldeTia.NameRule.NameConfigHelper._nNameStyle = 2;
            }
            if (true == rbFileName.IsChecked)
            {
                GaldeTia.NameRule.NameConfigHelper._nNameStyle = 3;
            }
            // _nNameStyle is now set in memory only; it reaches disk on the next Save call.
            this.Hide();
        }
        #endregion
    }
}
