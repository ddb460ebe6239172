using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Threading;
using CLI;
using YoutubeUploader.ViewModel;
using System.Diagnostics;
using System.Text;
using System.IO;
namespace YoutubeUploader
{
    public partial class MainWindow : Window
    {
        private IniFile ini = null;
        private CLI.InfoHelpers info;
        private SqliteHelpers sql = new SqliteHelpers();
        private ObservableCollection<Profile> profiles = new ObservableCollection<Profile>();
        private MainViewModel mainViewModel;
        private bool IsMaximized = false;
        private int currentPageNumber = 1;
        public MainWindow()
        {
            
            InitializeComponent();
            this.DataContext = new MainViewModel();
            mainViewModel = this.DataContext as MainViewModel;
            ini = mainViewModel.ini;
            checkboxLayvideoAll.IsChecked = ini.read_bool("checkboxLayvideoAll");
            FileHelpers.CreateDir(PathHeplers.FolderExe() + "/Data/");
            string path = System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName) + "\\Data\\data.db";
            sql.Connect(path);
            sql.CreateTable("Profile", "name TEXT DEFAULT '', folder TEXT DEFAULT '', status TEXT DEFAULT ''");
            sql.addColumn("Profile", "folder");
            sql.addColumn("Profile", "idchannel");
            sql.addColumn("Profile", "linkbio");
            //Tạo item cho combo status
            mainViewModel.ComboBoxStatusItem = new ObservableCollection<ComboBoxCheckboxItem>();
            List<string> sttHaveData = new List<string>();
            var data = sql.ReadData("SELECT DISTINCT status FROM Profile;");
            //1 lấy status từ bảng
            for (int dex = 0; dex < data.Count; dex++)
            {
                var row = data[dex];
                string sn = row["status"].ToString();
                if (sn == "")
                {
                    sn = "Profile chưa chạy";
                }
                if (!sttHaveData.Contains(sn))
                {
                    mainViewModel.ComboBoxStatusItem.Add(new ComboBoxCheckboxItem() { Name = sn });
                    sttHaveData.Add(sn);
                }
            }
            LoadGrid(pageHome);
            info = new CLI.InfoHelpers("Youtube Uploader");
            if (info.Status.Contains("key not found"))
            {
                lbStatuskey.Text = "Tài khoản không tồn tại";
                LoadGrid(pageKichhoattaikhoan);
            }
            else
            {
                if (info.Username == "")
                {
                    MessageBox.Show(info.Status, "Gửi hình ảnh này cho người bán tool để sửa lỗi");
                } else
                {
                    lbStatuskey.Foreground = System.Windows.Media.Brushes.Orange;
                    byte[] bytes = System.Text.Encoding.Default.GetBytes(info.Status);
                    string result = System.Text.Encoding.UTF8.GetString(bytes);
                    lbStatuskey.Text = result;

                }
            }
        }
       
        private void loadDataPage(int page)
        {
            profiles.Clear();
            currentPageNumber = page;
            int soLuongHienThi = int.Parse(mainViewModel.soLuongHienThi);
            List<Dictionary<string, object>> data = sql.ReadDataPage("SELECT * FROM Profile;", page, soLuongHienThi);
            int stt = 0;
            for (int i = 0; i < data.Count; i++)
            {
                stt++;
                var row = data[i];
                profiles.Add(new Profile()
                {
                    STT = stt,
                    ID = int.Parse(row["ID"].ToString()),
                    Name = row["name"].ToString(),
                    IdChannel = row["idchannel"].ToString(),
                    LinkBio = row["linkbio"].ToString(),
                    Folder = row["folder"].ToString(),
                    Status = row["status"].ToString()
                });
            }
            dataGridView.ItemsSource = profiles;
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                if (IsMaximized)
                {
                    WindowState = WindowState.Normal;
                    this.Width = 1080;
                    this.Height = 720;
                    IsMaximized = false;
                }
                else
                {
                    WindowState = WindowState.Maximized;
                    IsMaximized = true;
                }
            }
        }

        private void btnLogout(object sender, RoutedEventArgs e)
        {
            Environment.Exit(0);
            Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            Process.GetCurrentProcess().Kill();
            Application.Current.Shutdown();
        }

        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            var regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }
     
        private void btnThemTaiKhoan_Click(object sender, RoutedEventArgs e)
        {

        }
        private void LoadGrid(Grid grid)
        {
            gridMain.Children.Clear();

            var parent = grid.Parent as Grid;
            if (parent != null)
            {
                parent.Children.Remove(grid);
            }

            grid.Background = gridMain.Background;
            grid.Margin = new Thickness(0, 0, 0, 0);
            lbTitle.Text = grid.Tag.ToString();
            gridMain.Children.Add(grid);
        }

        private void RefreshTextbox(TextBox txt)
        {
            BindingExpression binding = txt.GetBindingExpression(TextBox.TextProperty);
            if (binding != null)
            {
                binding.UpdateTarget();
            }
        }

        private string getTMProxy(string apikey)
        {
            var httpRequest = new HttpRequest();
            string postdata = "{\"api_key\":\"" + apikey + "\",\"sign\":\"string\",\"id_location\":0}";
            var httpResult = httpRequest.Post("https://tmproxy.com/api/proxy/get-new-proxy", postdata);
            string proxy = Regex.Match(httpResult, "\"https\":\"(.*?)\"").Groups[1].Value;
            if (proxy != "")
            {
                return proxy;
            }
            else
            {
                if (httpResult.Contains("retry after"))
                {
                    httpResult = httpRequest.Post("https://tmproxy.com/api/proxy/get-current-proxy", postdata);
                    proxy = Regex.Match(httpResult, "\"https\":\"(.*?)\"").Groups[1].Value;
                    if (proxy != "")
                    {
                        return proxy;
                    }
                }
                else
                {
                    string messagelog = Regex.Match(httpResult, "\"message\":\"(.*?)\"").Groups[1].Value;
                    if (messagelog != "")
                    {
                        return messagelog;
                    }
                }

                return "LỖI";
            }
        }
        
        private bool _checklink = false;
        private void menuDataGrid_Clicked(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            string strItem = item.Header.ToString();
            if(strItem == "Check info channel")
            {
                _checklink = true;
                btnChay.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
            }
            else
                MessageBox.Show(strItem);
        }

        private void btnChay_Clicked(object sender, RoutedEventArgs e)
        {

            bool checklink = _checklink;
            _checklink = false;
            bool Debug = System.Diagnostics.Debugger.IsAttached;
            bool checkLayvideoAll = checkboxLayvideoAll.IsChecked.GetValueOrDefault();
            Button btn = sender as Button;
            System.Collections.IEnumerable itemsSource = dataGridView.ItemsSource;

            Thread thread = new Thread(() =>
            {
                //Lấy danh sách profile đã chọn
                if (itemsSource == null)
                {
                    MessageBox.Show("Hãy chọn profile cần chạy");
                }
                else if (!mainViewModel.urlAPIGPM.Contains(":"))
                {
                    MessageBox.Show("Hãy điền URL GPM");
                }
                else
                {
                    Dispatcher.Invoke(() =>
                    {
                        btn.IsEnabled = false;
                    });
                    //Lấy danh sách profile đã chọn
                    List<Profile> profiles = itemsSource.Cast<Profile>().Where(c => c.IsChecked).ToList();
                    //Số video upload
                    int sovideoupload = int.Parse(mainViewModel.numSoVideoUpload);
                    //Số thread làm việc
                    int numThread = int.Parse(mainViewModel.numThread);
                    //Số profile
                    int numprofile = profiles.Count;
                    if (numThread > numprofile)
                    {
                        numThread = numprofile;
                    }
                    //Kiểm tra nếu chưa nhập số luồng
                    if (numThread == 0)
                    {
                        Dispatcher.Invoke(() =>
                        {
                            btn.IsEnabled = true;
                        });
                        MessageBox.Show("Chưa nhập số luồng hoặc chưa chọn profile");
                    }
                    else
                    {
                        ThreadPool.SetMinThreads(numThread, numThread);
                        ThreadPool.SetMaxThreads(numThread, numThread);
                        Semaphore semaphore = new Semaphore(numThread, numThread);
                        int thread_done = 0;
                        for (int i = 0; i < numprofile; i++)
                        {
                            semaphore.WaitOne();
                            ThreadPool.QueueUserWorkItem(new WaitCallback((state) =>
                            {
                                try
                                {
                                    //Status
                                    Profile profile = (Profile)state;
                                    int profileId = profile.ID;
                                    if (checklink)
                                    {
                                        profile.Status = "Checking";
                                        Dispatcher.Invoke(new Action(() =>
                                        {
                                            dataGridView.Items.Refresh();
                                        }));
                                        string link = "";
                                        string status = "";
                                        using (var httpRequest = new CLI.HttpRequestNew())
                                        {
                                            string httpResult = httpRequest.get("https://www.youtube.com/channel/" + profile.IdChannel );
                                            link = Regex.Match(httpResult, "\"firstLink\":{\"content\":\"(.*?)\"").Groups[1].Value;
                                            if (StringHelpers.empty(link))
                                            {
                                                link = Regex.Match(httpResult, "\"attributionViewModel\":{\"text\":{\"content\":\"(.*?)\"").Groups[1].Value;

                                            }
                                            if (link != "")
                                            {
                                                status = "Live";
                                            } else if(link == "" && StringHelpers.contains(httpResult, "This channel was removed because it violated our Community Guidelines."))
                                            {
                                                status = "Die";
                                            }
                                            else
                                            {
                                                status = "Fail";
                                            }
                                        }
                                        profile.Status = status;
                                        profile.LinkBio = link;
                                        Dispatcher.Invoke(new Action(() =>
                                        {
                                            dataGridView.Items.Refresh();
                                        }));
                                        sql.updateCellById("Profile", "linkbio", profileId, link);
                                        sql.updateCellById("Profile", "Status", profileId, status);
                                        semaphore.Release();
                                        Interlocked.Increment(ref thread_done);
                                        return;
                                    }
                                    using (var httpRequest = new CLI.HttpRequestNew())
                                    {
                                        //check gpm login
                                        string httpResult = httpRequest.get(mainViewModel.urlAPIGPM + "/api/v3/profiles/" + profile.Name);
                                        string message = Regex.Match(httpResult, "\"message\": \"(.*?)\"").Groups[1].Value;
                                        if (message != "" && message != "OK")
                                        {
                                            profile.Status = message;
                                            Dispatcher.Invoke(new Action(() =>
                                            {
                                                dataGridView.Items.Refresh();
                                            }));
                                            semaphore.Release();
                                            Interlocked.Increment(ref thread_done);
                                            return;
                                        }
                                    }
                                    string dir = profile.Folder + "\\" + profile.Name;
                                    List<string> listTitle = null;
                                    List<string> listdesc = null;
                                    List<string> listcmt = null;
                                    List<string> listTag = null;
                                    int attempts = 0;
                                    while (true)
                                    {
                                        attempts++;
                                        if (attempts > 3)
                                        {
                                            profile.Status = "Lấy thông tin lỗi";
                                            Dispatcher.Invoke(new Action(() =>
                                            {
                                                dataGridView.Items.Refresh();
                                            }));
                                            semaphore.Release();
                                            Interlocked.Increment(ref thread_done);
                                            return;
                                        }
                                        //lấy title, desc, tag
                                        listTitle = FileHelpers.ReadLines(mainViewModel.pathFolder + "\\" + dir + "\\Title.txt");
                                        listdesc = FileHelpers.FileRead(mainViewModel.pathFolder + "\\" + dir + "\\Description.txt").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                                        listcmt = FileHelpers.FileRead(mainViewModel.pathFolder + "\\" + dir + "\\Comunity.txt").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                                        listTag = FileHelpers.ReadLines(mainViewModel.pathFolder + "\\" + dir + "\\Tag.txt");
                                        if (listTitle.Count != 0 && listdesc.Count != 0 && listTag.Count != 0 && listcmt.Count != 0)
                                        {
                                            break;
                                        }
                                        if (checkLayvideoAll && dir != profile.Folder + "\\" + "ALL")
                                        {
                                            dir = profile.Folder + "\\" + "ALL";
                                            continue;
                                        }

                                        profile.Status = "Thiếu thông tin";
                                        Dispatcher.Invoke(new Action(() =>
                                        {
                                            dataGridView.Items.Refresh();
                                        }));
                                        semaphore.Release();
                                        Interlocked.Increment(ref thread_done);
                                        return;
                                    }
                                    CLI.ChromeDriver chrome = new CLI.ChromeDriver();
                                    if(Debug)
                                        chrome.addressDebugger = "127.0.0.1:62156    ";
                                    chrome.browserConfig = "gpmlogin`" + mainViewModel.urlAPIGPM + "`" + profile.Name;
                                    string result = "";

                                    //upload
                                    int counter = 0;
                                    for (int k = 0; k < sovideoupload; k++)
                                    {
                                        //quét video
                                        List<string> listFileVideo = new List<string>();
                                        List<string> paths = FileHelpers.getFiles(mainViewModel.pathFolder + "\\" + dir + "\\video\\");
                                        for (int j = 0; j < paths.Count; j++)
                                        {
                                            if (paths[j].EndsWith(".mp4"))
                                            {
                                                listFileVideo.Add(paths[j]);
                                            }
                                        }
                                        //random
                                        string filevideo = ListHelpers.RandItemInList(listFileVideo);
                                        if (filevideo == null)
                                        {
                                            profile.Status = "Hết file video. " + string.Format("Upload thành công {0}/{1}", counter, sovideoupload);
                                            Dispatcher.Invoke(new Action(() =>
                                            {
                                                dataGridView.Items.Refresh();
                                            }));
                                            sql.updateCellById("Profile", "Status", profileId, profile.Status );
                                            chrome.Dispose();
                                            semaphore.Release();
                                            Interlocked.Increment(ref thread_done);
                                            return;
                                        }
                                        string newvideo = PathHeplers.getFileName(filevideo);
                                        //move file
                                        string newpath = mainViewModel.pathFolder + "\\" + dir + "\\video\\uploaded\\" + newvideo;
                                        FileHelpers.CreateDir(mainViewModel.pathFolder + "\\" + dir + "\\video\\uploaded\\");
                                        if (!Debug)
                                        {
                                            FileHelpers.Move(filevideo, newpath);
                                        }
                                        filevideo = newpath;
                                        profile.Status = string.Format("Đang upload {0}/{1} ", k + 1, sovideoupload) + PathHeplers.getFileName(filevideo);
                                        Dispatcher.Invoke(new Action(() =>
                                        {
                                            dataGridView.Items.Refresh();
                                        }));
                                        if (!chrome.isOpened)
                                        {
                                            chrome.OpenChrome();
                                        }
                                        string title = ListHelpers.RandItemInList(listTitle);
                                        string description = ListHelpers.RandItemInList(listdesc);
                                        string tag = ListHelpers.RandItemInList(listTag);
                                        bool isLiveYoutube = chrome.UploadYoutube(title, description, tag, newpath);
                                        if (!isLiveYoutube)
                                        {
                                            profile.Status = "Upload thất bại";
                                        }
                                        else
                                        {
                                            counter++;
                                            profile.Status = "Upload thành công";
                                        }
                                        Dispatcher.Invoke(new Action(() =>
                                        {
                                            dataGridView.Items.Refresh();
                                        }));
                                    }
                                    result = string.Format("Upload thành công {0}/{1}", counter, sovideoupload);
                                    //Post community
                                    profile.Status = result;
                                    sql.updateCellById("Profile", "Status", profileId, profile.Status);
                                    Dispatcher.Invoke(new Action(() =>
                                    {
                                        dataGridView.Items.Refresh();
                                    }));
                                    bool isPostCommunity = false;
                                    if (mainViewModel.isCheckedDangBai)
                                    {
                                        //Lấy file jpg
                                        if (!chrome.isOpened)
                                        {
                                            chrome.OpenChrome();
                                        }
                                        int postTime = 1;
                                        if (postTime == 1)
                                        {
                                            List<string> listFileImage = new List<string>();
                                            List<string> paths = FileHelpers.getFiles(mainViewModel.pathFolder + "\\" + dir + "\\image\\");
                                            for (int j = 0; j < paths.Count; j++)
                                            {
                                                if (paths[j].EndsWith(".jpg") || paths[j].EndsWith(".png"))
                                                {
                                                    listFileImage.Add(paths[j]);
                                                }
                                            }
                                            //random
                                            string fileimage = ListHelpers.RandItemInList(listFileImage);
                                            if (fileimage == null)
                                            {
                                                profile.Status = "Hết file ảnh - " + result;
                                                Dispatcher.Invoke(new Action(() =>
                                                {
                                                    dataGridView.Items.Refresh();
                                                }));
                                                sql.updateCellById("Profile", "Status", profileId, profile.Status);
                                                chrome.Close();
                                                semaphore.Release();
                                                Interlocked.Increment(ref thread_done);
                                                return;
                                            }
                                            string newpath = mainViewModel.pathFolder + "\\" + dir + "\\image\\uploaded\\" + PathHeplers.getFileName(fileimage);
                                            newpath = newpath.Replace("\\\\", "\\");
                                            FileHelpers.CreateDir(mainViewModel.pathFolder + "\\" + dir + "\\image\\uploaded\\");
                                            //move file
                                            if (!Debug)
                                            {
                                                FileHelpers.Move(fileimage, newpath);
                                            }
                                            fileimage = newpath;
                                            profile.Status = "Đang đăng bài " + PathHeplers.getFileName(fileimage);
                                            Dispatcher.Invoke(new Action(() =>
                                            {
                                                dataGridView.Items.Refresh();
                                            }));
                                            string cmt = ListHelpers.RandItemInList(listcmt);
                                            
                                            isPostCommunity = chrome.PostComunityYoutube(cmt, newpath);
                                        }
                                    }
                                    if (!Debug)
                                    {
                                        chrome.Dispose();
                                    }
                                    if (isPostCommunity)
                                    {
                                        
                                        profile.Status = string.Format("Upload thành công {0}/{1} - Đăng bài thành công", counter, sovideoupload);
                                    } else
                                    {
                                        profile.Status = string.Format("Upload thành công {0}/{1} - Đăng bài thất bại", counter, sovideoupload);
                                    }
                                    sql.updateCellById("Profile", "Status", profileId, profile.Status);
                                    Dispatcher.Invoke(new Action(() =>
                                    {
                                        dataGridView.Items.Refresh();
                                    }));
                                    semaphore.Release();
                                    Interlocked.Increment(ref thread_done);
                                }
                                catch (Exception ex)
                                {
                                    semaphore.Release();
                                    Interlocked.Increment(ref thread_done);
                                    MessageBox.Show(ex.ToString(), "Pool");
                                }
                            }), profiles[i]);
                        }
                        while (thread_done < numprofile)
                        {
                            Thread.Sleep(1000);
                        }
                        semaphore.Dispose();
                        Dispatcher.Invoke(new Action(() =>
                        {
                            btn.IsEnabled = true;
                        }));
                    }
                }
            });
            thread.Start();

        }

        private void btnUpload_Clicked(object sender, RoutedEventArgs e)
        {
            Thread thread = new Thread(() =>
            {
                string upload = "";
                string tenthumuc = "";
                this.Dispatcher.Invoke(new Action(() => {
                    btnUpload.IsEnabled = false;
                    upload = txtUpload.Text;
                    tenthumuc = txtTenThumuc.Text.Trim().Replace(" ","_");
                }));
                SqliteHelpers sql = new SqliteHelpers();
                string path = PathHeplers.FolderExe() + @"\Data\data.db";
                sql.Connect(path);
                string[] split_upload = upload.Split('\r');
                List<string[]> dataArray = new List<string[]>();
                for (int i = 0; i < split_upload.Length; i++)
                {
                    string email = split_upload[i].Trim();
                    if (email == "")
                    {
                        continue;
                    }
                    string idchannel = "";
                    if (StringHelpers.contains(email, "|"))
                    {
                        idchannel = email.Split('|')[1];
                        email = email.Split('|')[0];
                    }
                    string[] arrtmp = new string[] { tenthumuc, email , idchannel};
                    dataArray.Add(arrtmp);
                }
                if (dataArray.Count == 0)
                {
                    this.Dispatcher.Invoke(() => btnUpload.IsEnabled = true);
                    MessageBox.Show("Chưa có email profile không đúng định dạng");
                }
                else
                {
                    sql.InsertBatchData("Profile", new string[] { "folder", "name", "idchannel" }, dataArray);
                    this.Dispatcher.Invoke(() => btnUpload.IsEnabled = true);
                    MessageBox.Show("Đã import xong " + dataArray.Count.ToString() + " profile");
                }
            });
            thread.Start();
            
        }

        private void btnThemTaiKhoan_Clicked(object sender, RoutedEventArgs e)
        {
            LoadGrid(pageUpload);
        }
        
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var chx = sender as CheckBox;
            if (dataGridView.ItemsSource == null)
            {
                return;
            }
            foreach (Profile pro in dataGridView.ItemsSource)
            {
                pro.IsChecked = chx.IsChecked.GetValueOrDefault();
            }
            dataGridView.Items.Refresh();
        }
        
        private void PageButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            showPage(int.Parse(button.Content.ToString()));
        }

        private void showPage(int currentPage_int)
        {
            string currentPage = currentPage_int.ToString();
            //load data cua page này
            loadDataPage(currentPage_int);
            //lấy tổng số nút
            List<string> contents = new List<string>();
            List<Button> buttons = new List<Button>();
            int j = currentPage_int;
            foreach (Button btn in pageButtons.Children.OfType<Button>())
            {
                string content = btn.Content.ToString();
                contents.Add(content);
                buttons.Add(btn);
                if (!content.Contains("PackIconMaterial"))
                {
                    btn.Content = j;
                    j++;
                }
            }
            for (int i = 0; i < buttons.Count; i++)
            {
                Button btn = buttons[i];
                string content = btn.Content.ToString();
                if (currentPage == content)
                {
                    btn.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#7950f2"));
                    btn.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ffffff"));
                } else
                {
                    btn.Background = Brushes.Transparent;
                    btn.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#6c7c82"));
                }
            }


        }
        private int pageCount()
        {
            int soLuongHienThi = int.Parse(mainViewModel.soLuongHienThi);
            int total = int.Parse(sql.ReadData("SELECT COUNT(*) AS total FROM Profile;")[0]["total"].ToString());
            return Math.Max(1, (total + soLuongHienThi - 1) / soLuongHienThi);
        }

        private void BackPage_Click(object sender, RoutedEventArgs e)
        {
            showPage(Math.Max(1, currentPageNumber - 1));
        }

        private void NextPage_Click(object sender, RoutedEventArgs e)
        {
            showPage(Math.Min(pageCount(), currentPageNumber + 1));
        }
        private void BackPageDouble_Click(object sender, RoutedEventArgs e)
        {
            showPage(1);
        }

        private void NextPageDouble_Click(object sender, RoutedEventArgs e)
        {
            showPage(pageCount());
        }

        private void CheckBox_Click_1(object sender, RoutedEventArgs e)
        {
            List<string> listStatus = new List<string>();
            foreach (ComboBoxCheckboxItem cbitem in comboStatusSelected.Items)
            {
                if (cbitem.IsSelected)
                {
                    listStatus.Add(cbitem.Name);
                }
            }
            if (listStatus.Count == 0)
            {
                comboStatusSelected.Text = "Chọn danh sách mail";
            } else
            {
                comboStatusSelected.Text = String.Join(", ", listStatus);
            }
        }

        private void btnHienthi_Clicked(object sender, RoutedEventArgs e)
        {
            popup.IsOpen = false;
            loadDataPage(1);
        }

        private void btnQLTK_Clicked(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            button.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#7b5cd6"));
            LoadGrid(pageHome);
        }

        private void btnSetting_Clicked(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            button.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#7b5cd6"));
            LoadGrid(pageSetting);
        }

        private void btnOpenFolder_Clicked(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            string text = button.Tag.ToString();
            string tenthumuc = text.Split('`')[0];
            string email = text.Split('`')[1];
            if(tenthumuc != "")
            {
                email = tenthumuc + "\\" + email;
            }
            FileHelpers.CreateDir(mainViewModel.pathFolder + "/" + email);
            FileHelpers.CreateFileEmpty(mainViewModel.pathFolder + @"\" + email + @"\Title.txt");
            FileHelpers.CreateFileEmpty(mainViewModel.pathFolder + @"\" + email + @"\Description.txt");
            FileHelpers.CreateFileEmpty(mainViewModel.pathFolder + @"\" + email + @"\Comunity.txt");
            FileHelpers.CreateFileEmpty(mainViewModel.pathFolder + @"\" + email + @"\Tag.txt");
            FileHelpers.CreateDir(mainViewModel.pathFolder + @"\" + email + @"\video\");
            FileHelpers.CreateDir(mainViewModel.pathFolder + @"\" + email + @"\image\");
            FileHelpers.openFolder(mainViewModel.pathFolder + "/" + email);
        }
        
        private void btnKichhoatTaikhoan_Clicked(object sender, RoutedEventArgs e)
        {
            LoadGrid(pageKichhoattaikhoan);
        }

        private void btnKichhoat_Clicked(object sender, RoutedEventArgs e)
        {
            string kqctr = info.KichHoatTaiKhoan(mainViewModel.keyKichHoat);
            byte[] bytes = System.Text.Encoding.Default.GetBytes(kqctr);
            kqctr = System.Text.Encoding.UTF8.GetString(bytes);
            if (kqctr != "Key not found.." && !kqctr.Contains("Tài khoản đang đăng nhập"))
            {
                MessageBox.Show("Mở lại phần mềm để kích hoạt tài khoản", kqctr);
            } else
            {
                MessageBox.Show(kqctr);
            }
        }

        private void btnCapnhatphanmem_Clicked(object sender, RoutedEventArgs e)
        {
            AutoUpdate.Update();
        }

        private void btnDelete_Clicked(object sender, RoutedEventArgs e)
        {
            popup.IsOpen = false;
            if (dataGridView.ItemsSource == null)
            {
                MessageBox.Show("Hãy chọn item cần xóa");
            }
            else
            {
                List<Profile> profiles = dataGridView.ItemsSource.Cast<Profile>().Where(c => c.IsChecked).ToList();
                List<int> idsChecked = new List<int>();
                for (int i = 0; i < profiles.Count; i++)
                {
                    idsChecked.Add(profiles[i].ID);
                }
                if (idsChecked.Count == 0)
                {
                    MessageBox.Show("Hãy chọn item cần xóa");
                } else
                {
                    string deletedFolder = PathHeplers.FolderExe() + "/Data/Deleted/";
                    FileHelpers.CreateDir(deletedFolder);
                    bool resultIO = sql.SaveDataToFile("Profile", idsChecked, deletedFolder + TimeHelpers.getStrTimeNow() +".csv");
                    if (!resultIO)
                    {
                        MessageBox.Show("Lỗi xóa item");
                    }
                    else
                    {
                        MessageBoxResult messageBoxResult = MessageBox.Show("Ấn OK để xóa " + idsChecked.Count.ToString() +" item", "DELETE", System.Windows.MessageBoxButton.OKCancel);
                        if (messageBoxResult == MessageBoxResult.OK)
                        {
                            sql.DeleteBatchData("Profile", idsChecked);
                            MessageBox.Show("Xóa thành công");
                            loadDataPage(1);
                        }
                        else
                        {
                            MessageBox.Show("Đã hủy xóa");
                        }
                    }
                }
                
            }
        }

        private void btnXuatTaiKhoan_Clicked(object sender, RoutedEventArgs e)
        {
            popup.IsOpen = false;
            if (dataGridView.ItemsSource == null)
            {
                MessageBox.Show("Hãy chọn item cần xuất");
            } else
            {
                List<Profile> profiles = dataGridView.ItemsSource.Cast<Profile>().Where(c => c.IsChecked).ToList();
                List<int> idsChecked = new List<int>();
                for (int i = 0; i < profiles.Count; i++)
                {
                    idsChecked.Add(profiles[i].ID);
                }
                if(idsChecked.Count == 0)
                {
                    MessageBox.Show("Hãy chọn item cần xuất");
                } else
                {
                    string exportFolder = PathHeplers.FolderExe() + "/Data/Exported/";
                    FileHelpers.CreateDir(exportFolder);
                    bool resultIO = sql.SaveDataToFile("Profile", idsChecked, exportFolder + TimeHelpers.getStrTimeNow() + ".csv");
                    if (!resultIO)
                    {
                        MessageBox.Show("Lỗi xuất item");
                    }

                    else
                    {
                        if (MessageBox.Show("Xuất thành công. Mở thư mục?", "Mở thư mục", System.Windows.MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                        {
                            FileHelpers.openFolder(exportFolder);
                            
                        }
                    }
                }
                
            }
            
        }


        private void btnXoaItem_Clicked(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (dataGridView.ItemsSource == null)
            {
                MessageBox.Show("Hãy chọn item cần xóa");
            }
            else
            {
                List<int> idsChecked = new List<int>();
                idsChecked.Add(int.Parse(btn.Tag.ToString()));
                if (idsChecked.Count == 0)
                {
                    MessageBox.Show("Hãy chọn item cần xóa");
                }
                else
                {
                    string deletedFolder = PathHeplers.FolderExe() + "/Data/Deleted/";
                    FileHelpers.CreateDir(deletedFolder);
                    bool resultIO = sql.SaveDataToFile("Profile", idsChecked, deletedFolder + TimeHelpers.getStrTimeNow() + ".csv");
                    if (!resultIO)
                    {
                        MessageBox.Show("Lỗi xóa item");
                    }
                    else
                    {
                        MessageBoxResult messageBoxResult = MessageBox.Show("Ấn OK để xóa " + idsChecked.Count.ToString() + " item", "DELETE", System.Windows.MessageBoxButton.OKCancel);
                        if (messageBoxResult == MessageBoxResult.OK)
                        {
                            sql.DeleteBatchData("Profile", idsChecked);
                            MessageBox.Show("Xóa thành công");
                            loadDataPage(1);
                        }
                        else
                        {
                            MessageBox.Show("Đã hủy xóa");
                        }
                    }
                }

            }
        }

        private void btnQLProxy_Clicked(object sender, RoutedEventArgs e)
        {
            
        }

        private void checkboxLayvideoAll_clicked(object sender, RoutedEventArgs e)
        {
            CheckBox ckbox = sender as CheckBox;
            ini.write(ckbox.Name, ckbox.IsChecked.GetValueOrDefault());
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            Console.WriteLine("ok");
            leftColumn.Width = new GridLength(200);
            lbTitleMain.Visibility = Visibility.Visible ;
            lbStatuskey.Visibility = Visibility.Visible ;
            SeparatorMain.Visibility = Visibility.Visible ;
        }
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            leftColumn.Width = new GridLength(50);
            lbTitleMain.Visibility = Visibility.Hidden;
            lbStatuskey.Visibility = Visibility.Hidden;
            SeparatorMain.Visibility = Visibility.Hidden;
            Console.WriteLine("out");
        }

        private void openInifile_Click(object sender, RoutedEventArgs e)
        {
            FileHelpers.OpenFileNotepad(PathHeplers.FolderExe() + "/Data/hconfig.ini", true);
        }
        private void openfolderdata_Click(object sender, RoutedEventArgs e)
        {
            FileHelpers.openFolder(PathHeplers.FolderExe() + "/Data/");
        }

        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            if (this.WindowState == WindowState.Normal)
                this.WindowState = WindowState.Maximized;
            else
                this.WindowState = WindowState.Normal;
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void fcheckLuotShort_Checked(object sender, RoutedEventArgs e)
        {

        }


        private void fcheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            ini.write(cb.Name, cb.IsChecked.GetValueOrDefault());
        }

        private void ftextBox_Changed(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            ini.write(tb.Name, tb.Text);
        }


    }

}
