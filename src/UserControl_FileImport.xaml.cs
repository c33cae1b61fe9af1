/*
 * Collects image paths for import and copies them into the parent window's target folder under
 * generated names. Paths arrive through the file dialog, the folder dialog or drag-and-drop. Each
 * path is kept twice: in an observable collection that is bound as DataContext, and in a
 * dictionary keyed by path that blocks duplicates. The selected item can be rotated through the
 * native image DLL, edited in Paint or removed, and each of these refreshes or drops its
 * thumbnail. The copy button starts a background thread that sends progress to a separate progress
 * window through Dispatcher.Invoke. Closing that window aborts the thread and closes the parent,
 * so _mainWinParent must be set before copying. The Helper namespace declares the native entry
 * points and the structs they marshal.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Threading;
using System.IO;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace GaldeTia
{
    /// <summary>
    /// UserControl_FileImport.xaml 的交互逻辑
    /// </summary>
    public partial class UserControl_FileImport : UserControl
    {
        /// <summary>
        /// Parent navigation window. buttonCopy_Click reads its _strTreePath and calls Close on it,
        /// in some places without a null check.
        /// </summary>
        public MainWindow _mainWinParent;
        /// <summary>
        /// Kept as a field so the progress window's Closed handler can abort the copy while it is
        /// still running.
        /// </summary>
        Thread _copyFileThread;
        public ObservableCollection<Photo> _photos = new ObservableCollection<Photo>(); //所有列表文件
        /// <summary>
        /// Path-keyed index used by AddItem to skip duplicates and by DeleteItem to find the Photo.
        /// AddItem, DeleteItem and ClearItem each update both this and _photos, so the two stay in
        /// step.
        /// </summary>
        public Dictionary<string, Photo> _dicPhotos = new Dictionary<string, Photo>();
        System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();  //用于添加单张图片
        System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog(); //用于添加整个文件夹的图片
        /// <summary>
        /// A single naming-rule instance, so the settings entered through buttonNaming_Click are
        /// still there when the copy thread reads txtCustomizeName.
        /// </summary>
        NameRule.NameRule nr = new NameRule.NameRule();

        public UserControl_FileImport()
        {
            InitializeComponent();
            // The CollectionChanged handler is not attached yet, so this clear does not touch
            // borderNoneItems, which keeps its XAML visibility until the first change.
            ClearItem();

            //判断是否有内容，如果有则不显示那个提示框
            this.DataContext = _photos;
            // Runs on every add, remove or reset and looks only at Count. Removing the last photo
            // makes Count 0 and shows the hint again.
            _photos.CollectionChanged += delegate( object o, NotifyCollectionChangedEventArgs e)
            {
                if (_photos.Count == 0)
                {
                    borderNoneItems.Visibility = Visibility.Visible;
                }
                else 
                {
                    borderNoneItems.Visibility = Visibility.Hidden;
                }
            };

            //批处理设置
            _textBlock_ProcessSetting.MouseLeftButtonDown += delegate(object o, MouseButtonEventArgs e)
            {
                // Opened modally, so the batch settings dialog blocks this control until it is
                // closed.
                SyvolioBatchProcessor_2013.Window_BatchProcessor win = new SyvolioBatchProcessor_2013.Window_BatchProcessor();
                win.ShowDialog();
            };
        }

        //添加图片
        private void buttonAddImage_Click(object sender, RoutedEventArgs e)
        {
            // The dialog settings are applied again on each click because the dialog object is
            // reused.
            openFileDialog.Multiselect = true;
            openFileDialog.Filter = Application.Current.Resources["string_Nimoscan2013_FileDialogInfo_OpenPicture"] as string;
            openFileDialog.RestoreDirectory = true;
            openFileDialog.FilterIndex = 1;

            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string[] files = openFileDialog.FileNames;
                // Every chosen file goes through AddItem, so missing or already listed paths are
                // skipped silently.
                foreach (string filepath in files)
                {
                    AddItem(filepath);
                }
            }
        }

        //添加整个目录
        private void buttonAddFolder_Click(object sender, RoutedEventArgs e)
        {
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                AddItemByFolder(dlg.SelectedPath);
            }
        }

        //添加Folder文件下所有图片
        public void AddItemByFolder(string path)
        {
            // A folder that does not exist is ignored. Directory.GetFiles returns only the
            // top-level files, and ListFilesFilter.IsImage decides which of them are added.
            if (Directory.Exists(path))
            {
                string[] filePaths = Directory.GetFiles(path);
                foreach (string filePath in filePaths)
                {
                    if (ListFilesFilter.IsImage(filePath))
                    {
                        AddItem(filePath);
                    }
                }
            }
        }

        //添加图片
        public void AddItem(string szpath)
        {
            // Two early exits: a path that is not an existing file, and a path that is already a
            // dictionary key under the exact same string.
            if (!File.Exists(szpath))
            {
                return;
            }
            if (_dicPhotos.ContainsKey(szpath))
            {
                return;
            }
            Photo pPhoto = new Photo(szpath);
            if (pPhoto != null)
            {
                // Both collections are filled together, which keeps the invariant that every
                // listed Photo has a dictionary entry.
                _photos.Add(pPhoto);
                _dicPhotos.Add(szpath, pPhoto);
            }
        }

        public void ClearItem()
        {
            // Clearing the observable collection raises a reset, so the empty-list hint reappears.
            _photos.Clear();
            _dicPhotos.Clear();
        }

        private void buttonLeft_Click(object sender, RoutedEventArgs e)
        {
            Photo pPhoto = listBox.SelectedItem as Photo;
            if (pPhoto != null)
            {
                // The native call rotates the image file on disk in place. Only on success are the
                // cached icon for that path cleared and the Photo refreshed, so the thumbnail
                // reloads from the changed file.
                if (Helper.GarvetiaImageSDKTool.RotateLeft_CGarvetiaImagrSDK_MFC(pPhoto.Path))
                {
                    FileToIcon mFileToIcon = this.Resources["fic"] as FileToIcon;
                    if (null != mFileToIcon)
                    {
                        // The cache is cleared through the static method. It runs only when the
                        // "fic" resource resolves to a FileToIcon.
                        FileToIcon.ClearInstanceCacheStatic(pPhoto.Path);
                        pPhoto.Fresh();
                    }
                }
            }
        }

        private void buttonRight_Click(object sender, RoutedEventArgs e)
        {
            Photo pPhoto = listBox.SelectedItem as Photo;
            if (pPhoto != null)
            {
                // Same flow as buttonLeft_Click, using the native right rotation.
                if (Helper.GarvetiaImageSDKTool.RotateRight_CGarvetiaImagrSDK_MFC(pPhoto.Path))
                {
                    FileToIcon mFileToIcon = this.Resources["fic"] as FileToIcon;
                    if (null != mFileToIcon)
                    {
                        FileToIcon.ClearInstanceCacheStatic(pPhoto.Path);
                        pPhoto.Fresh();
                    }
                }
            }
        }

        //编辑图片
        private void buttonEdit_Click(object sender, RoutedEventArgs e)
        {
            EditSelectItemInList();
        }

        private void EditSelectItemInList()
        {
            Photo pPhoto = listBox.SelectedItem as Photo;
            if (pPhoto != null)
            {
                // The path is wrapped in quotes so that a path with spaces reaches Paint as one
                // argument. WaitForExit blocks the UI thread until Paint closes, so the refresh
                // below sees the edited file.
                Process proc = Process.Start("mspaint.exe", "\"" + pPhoto.Path + "\"");
                proc.WaitForExit();

                //刷新Item图标信息
                FileToIcon mFileToIcon = this.Resources["fic"] as FileToIcon;
                if (null != mFileToIcon)
                {
                    FileToIcon.ClearInstanceCacheStatic(pPhoto.Path);
                    pPhoto.Fresh();
                }
            }
        }

        //删除单个图片
        private void buttonDelete_Click(object sender, RoutedEventArgs e)
        {
            Photo pPhoto = listBox.SelectedItem as Photo;
            if (pPhoto != null)
            {
                FileToIcon mFileToIcon = this.Resources["fic"] as FileToIcon;
                if (null != mFileToIcon)
                {
                    // Removes the item from the list only. The file on disk is left untouched.
                    DeleteItem(pPhoto.Path);
                }
            }
        }

        /// <summary>
        /// Removes a path from both collections under locks on each. An unknown path returns
        /// without change.
        /// </summary>
        public void DeleteItem(string szpath)
        {
            lock (_dicPhotos)
            {
                if (!_dicPhotos.ContainsKey(szpath))
                {
                    return;
                }

                Photo pPhoto = _dicPhotos[szpath];
                if (pPhoto != null)
                {
                    // DataContext is detached while the item is removed and then set back to the
                    // same collection.
                    this.DataContext = null;
                    lock (_photos)
                    {
                        _photos.Remove(pPhoto);
                    }
                    _dicPhotos.Remove(szpath);
                    this.DataContext = _photos;
                }
            }
        }

        //清空列表
        private void buttonClearItem_Click(object sender, RoutedEventArgs e)
        {
            ClearItem();
        }

        //按这个将会复制文件到指定目录并改名
        private void buttonCopy_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox state is saved first, so it persists even when the list is empty and
            // the method returns early.
            SyvolioScan_ConfigHelper.BatchProcessorCallerHelper.GaldeTiaCaller = _checkBox_ProcessSetting.IsChecked.Value;
            SyvolioScan_ConfigHelper.BatchProcessorCallerHelper.Save();

            // With nothing to import, the parent is closed and no copy thread is started.
            if (_photos.Count == 0)
            {
                _mainWinParent.Close();
                return;
            }

            var syvolioProgressbar = new SyvolioProgressBar.MainWindow();
            syvolioProgressbar.ProgressMaximum = _photos.Count;
            syvolioProgressbar.LabelContent = Application.Current.Resources["string_Nimoscan2013_ProgressBarInfo_Input"] as string;
            syvolioProgressbar.Show();
            // Fires both when the user closes the progress window and when the worker closes it at
            // the end. It copies IsAbort to the parent, aborts the thread if it is alive and
            // closes the parent.
            syvolioProgressbar.Closed += delegate(object o, EventArgs e2)
            {
                _mainWinParent.IsAbort = syvolioProgressbar.IsAbort;
                if (_copyFileThread != null && _copyFileThread.IsAlive)
                {
                    _copyFileThread.Abort();
                }
                _mainWinParent.Close();
            };

            //隐藏导航窗体
            if (_mainWinParent != null)
            {
                // The parent is hidden rather than closed, so the worker can still read
                // _strTreePath and close it later.
                _mainWinParent.Visibility = Visibility.Hidden;
            }

            _copyFileThread = new Thread(delegate()
            {
                //复制
                int copyIndex = 1;
                // copyIndex is changed only inside the Invoke delegate on the UI thread. It is
                // incremented before being shown, so the first photo sets ProgressValue to 2.
                foreach (Photo photo in _photos)
                {
                    //修改进度条
                    Dispatcher.Invoke(new Action(delegate()
                    {
                        copyIndex++;
                        syvolioProgressbar.ProgressValue = copyIndex;
                    }));

                    string strPhotoTypeName = System.IO.Path.GetExtension(photo.Path);
                    string newName = "";
                    // The TextBox belongs to the UI thread, so the name is built through a
                    // synchronous Invoke. newName is therefore set before the next line uses it.
                    Dispatcher.Invoke(new Action(delegate()
                    {
                        newName = NameRule.NameConfigHelper.GetName(nr.txtCustomizeName.Text, photo);
                    }));
                    // Target is tree path, backslash, name, global index, then extension. For
                    // example, "D:\Out", "Scan", 7 and ".jpg" give "D:\Out\Scan7.jpg".
                    string copyFileName = _mainWinParent._strTreePath + "\\" + newName + NameRule.NameConfigHelper._nIndex.ToString() + strPhotoTypeName;
                    int nTmpIndex = 1;
                    // On a name clash a counter in parentheses is added. If Scan7.jpg and
                    // Scan7(1).jpg both exist, the result is Scan7(2).jpg, and the global index
                    // stays the same.
                    while (File.Exists(copyFileName))
                    {
                        copyFileName = _mainWinParent._strTreePath + "\\" + newName + NameRule.NameConfigHelper._nIndex.ToString() + "(" + nTmpIndex.ToString() + ")" + strPhotoTypeName;
                        nTmpIndex++;
                    }

                    try
                    {
                        // File.Copy without overwrite. The loop above has already picked a name
                        // that did not exist at that moment.
                        File.Copy(photo.Path, copyFileName);
                    }
                    catch (Exception ex) when (!(ex is ThreadAbortException))
                    {
                        //复制失败: 提示并停止导入
                        Dispatcher.Invoke(new Action(delegate()
                        {
                            MessageBox.Show(ex.Message, Application.Current.Resources["string_Nimoscan2013_Software_Name"] as string, MessageBoxButton.OK, MessageBoxImage.Error);
                        }));
                        break;
                    }
                    // The static index advances only after a successful copy, so a failed file
                    // does not use up a number. Nothing here resets it between imports.
                    NameRule.NameConfigHelper._nIndex++;
                }

                // Runs after the loop finishes or breaks. Closing the progress window triggers its
                // Closed handler, and then the parent is closed.
                Dispatcher.Invoke(new Action(delegate()
                {
                    Thread.Sleep(50);
                    syvolioProgressbar.Close();
                    if (_mainWinParent != null)
                    {
                        _mainWinParent.Close();
                    }
                }), null);
            });
            // Start returns at once, so the click handler ends while copying goes on in the
            // background.
            _copyFileThread.Start();
        }

        //命名规则
        private void buttonNaming_Click(object sender, RoutedEventArgs e)
        {
            // Modal. It edits the same nr instance that the copy thread reads later.
            nr.ShowDialog();
        }

        private void listBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EditSelectItemInList();
        }

        private void listBox_Drop(object sender, DragEventArgs e)
        {
            // Drops that are not files yield null and are ignored. Dropped folders fail
            // File.Exists inside AddItem and are skipped.
            string[] files = e.Data.GetData(System.Windows.DataFormats.FileDrop) as string[];
            if (files == null)
            {
                return;
            }
            foreach (string s in files)
            {
                AddItem(s);
            }
        }
    }

    //图片旋转调用的工具
    namespace Helper
    {
        /// <summary>
        /// P/Invoke declarations into the native image DLL, all using Cdecl and CharSet.Auto. On
        /// Windows NT-family systems, Auto marshals strings as Unicode. A bool return is marshalled
        /// as a 4-byte Win32 BOOL by default.
        /// </summary>
        public class GarvetiaImageSDKTool
        {
            [DllImport("GarvetiaImagrSDK_MFC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
            public static extern bool Setting();

            [DllImport("GarvetiaImagrSDK_MFC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
            public static extern bool RotateLeft_CGarvetiaImagrSDK_MFC(string pszBuf);

            [DllImport("GarvetiaImagrSDK_MFC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
            public static extern bool RotateRight_CGarvetiaImagrSDK_MFC(string pszBuf);

            [DllImport("GarvetiaImagrSDK_MFC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
            public static extern bool Rotate180_CGarvetiaImagrSDK_MFC(string pszBuf);

            [DllImport("GarvetiaImagrSDK_MFC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
            public static extern bool Rotate270_CGarvetiaImagrSDK_MFC(string pszBuf);

            [DllImport("GarvetiaImagrSDK_MFC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
            public static extern bool Mirro_CGarvetiaImagrSDK_MFC(string pszBuf);

            [DllImport("GarvetiaImagrSDK_MFC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
            public static extern bool Flip_CGarvetiaImagrSDK_MFC(string pszBuf);

            [DllImport("GarvetiaImagrSDK_MFC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
            public static extern bool QuickResample_CGarvetiaImagrSDK_MFC(string pszBuf, int nWidth, int nHeight);

            [DllImport("GarvetiaImagrSDK_MFC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
            public static extern bool QuickResampleByProportion_CGarvetiaImagrSDK_MFC(string pszBuf, int nProportion);

            [DllImport("GarvetiaImagrSDK_MFC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
            public static extern bool BicuBic2Resample_CGarvetiaImagrSDK_MFC(string pszBuf, int nWidth, int nHeight);

            /// <summary>
            /// The default quality of 70 is filled in by the C# compiler at call sites that leave
            /// it out.
            /// </summary>
            [DllImport("GarvetiaImagrSDK_MFC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
            public static extern bool SaveAs_CGarvetiaImagrSDK_MFC(string szImgPath, string szNewImgPath, int nQuality = 70);

            [DllImport("GarvetiaImagrSDK_MFC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
            public static extern bool DrawString_CGarvetiaImagrSDK_MFC(string szImgPath, string szText, LOGFONT font, tagRGBQUAD rgb, float fRotateAngle, int nPointX, int nPointY, int nAlpha);

            /// <summary>
            /// Both arguments are passed by ref, so the native font dialog can write the chosen
            /// font and color back into the caller's structs.
            /// </summary>
            [DllImport("GarvetiaImagrSDK_MFC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
            public static extern bool FontDialogCalling_CGarvetiaImagrSDK_MFC(ref LOGFONT font, ref tagRGBQUAD rgb);

            /// <summary>
            /// The position structs are passed by value, one for the X position and one for the Y
            /// position.
            /// </summary>
            [DllImport("GarvetiaImagrSDK_MFC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
            public static extern bool SingleDrawString_CGarvetiaImagrSDK_MFC(string szImgPath, string szText, LOGFONT font, tagRGBQUAD rgb, SingleDrawStringPos SinPosX, SingleDrawStringPos SinPosY, float fRotateAngle = 0, int nAlpha = 255);

            /// <summary>
            /// Works on a raw pixel buffer instead of a file path. Width, height, bits per pixel
            /// and Stride describe that buffer's layout to the native side.
            /// </summary>
            [DllImport("GarvetiaImagrSDK_MFC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
            public static extern bool SingleDrawString_Bits_CGarvetiaImagrSDK_MFC(byte[] bits, int nWidth, int nHeight, int nBpp, int Stride, string szText, LOGFONT font, tagRGBQUAD rgb, SingleDrawStringPos SinPosX, SingleDrawStringPos SinPosY, float fRotateAngle = 0, int nAlpha = 255);

            [DllImport("GarvetiaImagrSDK_MFC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
            public static extern bool FlatDrawString_CGarvetiaImagrSDK_MFC(string szImgPath, string szText, LOGFONT font, tagRGBQUAD rgb, FlatDrawStringPos FlatPos, float fRotateAngle = 0, int nAlpha = 255);

            [DllImport("GarvetiaImagrSDK_MFC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
            public static extern bool SingleImageDrawString_CGarvetiaImagrSDK_MFC(string szImgPath, string szText, SingleDrawStringPos SinPosX, SingleDrawStringPos SinPosY, float fRotateAngle = 0, int nAlpha = 255);

            [DllImport("GarvetiaImagrSDK_MFC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
            public static extern bool FlatImageDrawString_CGarvetiaImagrSDK_MFC(string szImgPath, string szText, FlatDrawStringPos FlatPos, float fRotateAngle = 0, int nAlpha = 255);

            [DllImport("GarvetiaImagrSDK_MFC.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto)]
            public static extern bool Flip_Bits_CGarvetiaImagrSDK_MFC(byte[] bits, int nWidth, int nHeight, int nBpp, int Stride);


            /// <summary>
            /// 颜色结构
            /// </summary>
            public struct tagRGBQUAD
            {
                /// <summary>
                /// The field order blue, green, red, reserved matches the Win32 RGBQUAD layout. C#
                /// structs are sequential by default, so this order is the memory order.
                /// </summary>
                public byte rgbBlue;
                public byte rgbGreen;
                public byte rgbRed;
                public byte rgbReserved;
            }

            public struct COLORREF
            {
                public byte red;
                public byte green;
                public byte blue;
            }

            public struct FlatDrawStringPos
            {
                public int nSpace; //代表空格数,只要指定个数即可
                public int nRowCount; //代表行数,只要指定个数即可
            }

            public struct SingleDrawStringPos
            {
                /// <summary>
                /// Marshalled explicitly as a 4-byte Win32 BOOL rather than a single byte.
                /// </summary>
                [MarshalAs(UnmanagedType.Bool)]
                public bool bHorizon;
                public int nPos;
                public int nUnit;
                public float fValue;
            }

            //字体结构
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
            public struct LOGFONT
            {
                /// <summary>
                /// Mirrors the Win32 LOGFONT layout field for field. Sequential layout with
                /// CharSet.Auto makes it match the string width used by the native functions above.
                /// </summary>
                public int lfHeight;
                public int lfWidth;
                public int lfEscapement;
                public int lfOrientation;
                public int lfWeight;
                public byte lfItalic;
                public byte lfUnderline;
                public byte lfStrikeOut;
                public byte lfCharSet;
                public byte lfOutPrecision;
                public byte lfClipPrecision;
                public byte lfQuality;
                public byte lfPitchAndFamily;
                /// <summary>
                /// ByValTStr with SizeConst 32 embeds a fixed 32-character buffer in the struct.
                /// Longer face names are cut off, leaving room for the terminating null.
                /// </summary>
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
                public string lfFaceName;
            }
        }
    }
}
