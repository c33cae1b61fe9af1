// Stand-in for the maker's separate batch processor, SyvolioBatchProcessor_2013 (not to be had):
// a plain closable window that says so.
using System.Windows;
using System.Windows.Controls;

namespace SyvolioBatchProcessor_2013
{
    public class Window_BatchProcessor : Window
    {
        public Window_BatchProcessor()
        {
            Title = "批处理设置";
            Width = 360;
            Height = 140;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Content = new TextBlock
            {
                Text = "批处理程序 (SyvolioBatchProcessor_2013) 是单独的程序, 这里只是它的替身。",
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(15)
            };
        }
    }
}
