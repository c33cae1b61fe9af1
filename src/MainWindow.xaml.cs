/*
 * Stores the import target folder and gives the fileImport control a reference to this window,
 * once InitializeComponent has created that control.
 */
using System.Windows;

namespace GaldeTia
{
    /// <summary>
    /// 导航窗体: 承载图片导入控件
    /// </summary>
    public partial class MainWindow : Window
    {
        public string _strTreePath; //导入的目标目录

        public bool IsAbort { get; set; }

        public MainWindow(string strTreePath)
        {
            InitializeComponent();
            _strTreePath = strTreePath;
            fileImport._mainWinParent = this;
        }
    }
}
