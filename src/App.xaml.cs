/*
 * Starts the app by opening the main window on the folder to import into, taken from the first
 * command-line argument or else the working directory.
 */
using System.IO;
using System.Windows;

namespace GaldeTia
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        //启动: 第一个参数为目标目录, 否则为当前目录
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Only the first argument is used; any further arguments are ignored.
            string strTreePath = e.Args.Length > 0 ? e.Args[0] : Directory.GetCurrentDirectory();
            GaldeTia.MainWindow win = new GaldeTia.MainWindow(strTreePath);
            win.Show();
        }
    }
}
