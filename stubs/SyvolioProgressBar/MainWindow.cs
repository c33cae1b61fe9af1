// Stand-in for the maker's SyvolioProgressBar assembly (not to be had): its progress window,
// with only the members GaldeTia calls.
using System.Windows;
using System.Windows.Controls;

namespace SyvolioProgressBar
{
    public class MainWindow : Window
    {
        ProgressBar _progressBar = new ProgressBar { Height = 20, Margin = new Thickness(10, 0, 10, 10) };
        Label _label = new Label { Margin = new Thickness(5) };

        public MainWindow()
        {
            Title = "SyvolioProgressBar";
            Width = 400;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ResizeMode = ResizeMode.NoResize;

            Button buttonAbort = new Button { Content = "取消", Width = 75, Margin = new Thickness(10), HorizontalAlignment = HorizontalAlignment.Right };
            buttonAbort.Click += delegate
            {
                IsAbort = true;
                Close();
            };

            StackPanel panel = new StackPanel();
            panel.Children.Add(_label);
            panel.Children.Add(_progressBar);
            panel.Children.Add(buttonAbort);
            Content = panel;
        }

        public double ProgressMaximum
        {
            get { return _progressBar.Maximum; }
            set { _progressBar.Maximum = value; }
        }

        public double ProgressValue
        {
            get { return _progressBar.Value; }
            set { _progressBar.Value = value; }
        }

        public object LabelContent
        {
            get { return _label.Content; }
            set { _label.Content = value; }
        }

        //用户按了取消
        public bool IsAbort { get; private set; }
    }
}
