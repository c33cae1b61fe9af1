/*
 * Wraps an image path as a list item. Fresh raises a change for Path without altering it, so
 * bindings on Path are evaluated again and their converters run anew.
 */
using System.ComponentModel;

namespace GaldeTia
{
    /// <summary>
    /// 列表中的一张图片
    /// </summary>
    public class Photo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Photo(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        //旋转或编辑后刷新缩略图
        public void Fresh()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("Path"));
            }
        }
    }
}
