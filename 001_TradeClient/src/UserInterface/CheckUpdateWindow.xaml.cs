/*
 * Runs a startup splash window that asks the server whether a newer client version exists, then
 * hands control to either the auto-update window or the login window. On load it registers itself
 * in the shared AppDataCenter so that server errors reach HandlerServerErrorException. It then
 * starts a background worker that sends the version request, paces a progress loop and begins the
 * socket connection. The version answer fills the shared trade dates and checks the firm id, then
 * either sets isUpdateFound and launches AutoUpdateWindow or fetches the server list into
 * AppDataCenter. When the worker ends with no update found, or on a server error, the login window
 * opens and this window closes. A second path asks a connection-count URL and retries through
 * further server configs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Security.AccessControl;
using System.Security.Principal;

using TradeClient.NetWork;
using TradeClient.DataCenter;


using LitJson;

namespace TradeClient.UserInterface
{
    /// <summary>
    /// CheckUpdateWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CheckUpdateWindow : Window
    {
        #region 声明 变量
        /// <summary>
        /// IPRLoginWindow窗口类名称
        /// </summary>
        private const string IPRLoginWindowClassName = "TradeClient.UserInterface.IPRLoginWindow";
        /// <summary>
        /// 是否 检查更新 完成
        /// </summary>
        private bool _isCheckUpdateFinish;
        /// <summary>
        /// Set once the "no usable address" dialog has been shown, so repeated failures reaching
        /// ReapeatReqServer show it and open the login window only once.
        /// </summary>
        private bool isAlreadyShowDialog;
        /// <summary>
        /// 是否 检查到新版本（此时由更新流程接管，不再打开登录窗口）
        /// </summary>
        private bool isUpdateFound;
        /// <summary>
        /// Http请求管理对象
        /// </summary>
        private PELVONORHttpManager httpManager;
        /// <summary>
        /// 登录窗口
        /// </summary>
        private IPRLoginWindow loginWindow;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public CheckUpdateWindow()
        {
            InitializeComponent();

            // Setup waits for Loaded so the worker, its progress handlers and the shared
            // registration start only once the window is ready.
            this.Loaded += new RoutedEventHandler(IPRSplashWindow_Loaded);
        }
        /// <summary>
        /// IPRSplashWindow 窗口加载控件
        /// </summary>
        /// <param name="sender2"></param>
        /// <param name="e2"></param>
        private void IPRSplashWindow_Loaded(object sender2, RoutedEventArgs e2)
        {
            //加载程序标题
            this.CheckUpdateLabel.Content = TradeClient.Properties.Resources.MyAppName;

            //鼠标事件
            this.MouseLeftButtonDown += (sender, e) => { this.DragMove(); };
            //取消按钮
            this.Cancel.Click += (sender, e) =>
            {
                // Only a confirmed exit ends the process, with code 0; declining leaves the check
                // running.
                if (Utils.IPRUtil.IsConfirm("确定退出系统", "提示框"))
                {
                    System.Environment.Exit(0);
                }
            };

            // A failed request reaches HandlerServerErrorException through this until the version answer comes.
            AppDataCenter.SharedInstance.CheckUpdateWindow = this;
            //异步多线程 请求服务端
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            // Runs after worker_DoWork returns, so the login window opens no earlier than the end
            // of the paced loop.
            worker.RunWorkerCompleted += (sender, e) =>
            {
                // The same login window as the server-error path opens, whichever comes first,
                // unless a new version was found: the update then closes this window itself.
                if (!isUpdateFound)
                {
                    Utils.IPRUtil.ShowWindow<IPRLoginWindow>(ref loginWindow, IPRLoginWindowClassName, null);
                    // The login window is shown before this one closes, so an open window always
                    // remains.
                    this.Close();
                }
            };
            //启动线程之前设置报告进度属性才会起作用
            worker.ProgressChanged += (sender, e) =>
             {
                 // Maps the loop index i (0..49) to a label: 0–5 checking update, 6–15 log
                 // component, 16–25 local config, 26–45 comms; 46–49 leave the last label. Since
                 // index 5 is never reported, the second label first appears at 6.
                 if (e.ProgressPercentage <= 5)
                 {
                     InfoLabel.Content = "检查更新...";
                 }
                 else if (e.ProgressPercentage <= 15)
                 {
                     InfoLabel.Content = "加载日志组件";
                 }
                 else if (e.ProgressPercentage <= 25)
                 {
                     InfoLabel.Content = "加载本地配置";
                 }
                 else if (e.ProgressPercentage <= 45)
                 {
                     InfoLabel.Content = "加载通讯组件";
                 }
             };
            // ReportProgress throws InvalidOperationException when WorkerReportsProgress is false,
            // so this must be set before RunWorkerAsync.
            worker.WorkerReportsProgress = true;
            worker.RunWorkerAsync();
        }
        /// <summary>
        /// BackgroundWorker 实现 异步多线程 加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // TimeSpan ticks are 100 ns, so 150000 ticks make a 15 ms pause.
            long oneTime = 150000;

            // Sends the version request before the paced loop starts.
            CheckVersionUpdate();

            // Reports each index from 0 to 49 except 5; with 48 pauses of 15 ms the loop takes at
            // least about 720 ms before RunWorkerCompleted fires.
            for (int i = 0; i < 50; i++)
            {
                BackgroundWorker worker = (sender as BackgroundWorker);
                worker.ReportProgress(i);

                // At i == 4 the socket connection starts instead of a pause, and the extra i++
                // skips index 5.
                if (i == 4)
                {
                    WebSocketBase.GetInstanceManager.StartConnectToServerAsync();
                    i++;
                }
                else
                {
                    Thread.Sleep(new TimeSpan(oneTime));
                }
            }
        }
        /// <summary>
        /// 检查是否需要更新
        /// </summary>
        private void CheckVersionUpdate()
        {
            // The local version is both sent to the server and compared with Ota_version once the
            // answer arrives.
            string localVersion = Utils.IPRUtil.GetCurrentVersion();
            Controllers.DBServiceControl dbControl = new Controllers.DBServiceControl()
            {
                resultCheckVersion = (string jsonString) => 
                {
                    // An empty answer or one containing "ErrMsg" ends the process with exit code 1
                    // after the message.
                    if (string.IsNullOrEmpty(jsonString) || jsonString.Contains("ErrMsg"))
                    {
                        MessageBox.Show("获取更新信息失败");
                        System.Environment.Exit(1);
                        return;
                    }

                    // Without write access to the program directory the process exits with code 1
                    // before any field is read.
                    if (!Utils.IPRUtil.HasWritePermissionOnDir(AppDomain.CurrentDomain.BaseDirectory))
                    {
                        MessageBox.Show("没有文件读写权限，请右键以管理员身份身份运行！");
                        Environment.Exit(1);
                        return;
                    }

                    JsonData resultData = JsonMapper.ToObject(jsonString);
                    //最新版本
                    string otaVersion = string.Format("{0}", resultData["Ota_version"]);
                    //服务器新版本存放的地址
                    string updateUrl = string.Format("{0}", resultData["Update_url"]);
                    // int.Parse throws FormatException when Firmid, TradeDate or Date is not
                    // integer text.
                    int firmId = int.Parse(string.Format("{0}", resultData["Firmid"]));
                    int TradeDate = int.Parse(string.Format("{0}", resultData["TradeDate"]));
                    int Date = int.Parse(string.Format("{0}", resultData["Date"]));

                    AppDataCenter.SharedInstance.CurrentTradeDate = TradeDate;
                    AppDataCenter.SharedInstance.CurrentDate = Date;

                    try
                    {
                        // Reads the same Date field again for the data source's TraderDate; any
                        // exception here sets TraderDate to 0 instead of stopping the check.
                        BellaTix.DataSource.PELVONORDataSourceCenter.SharedInstance.TraderDate = int.Parse(string.Format("{0}", resultData["Date"]));
                    }
                    catch (Exception)
                    {
                        BellaTix.DataSource.PELVONORDataSourceCenter.SharedInstance.TraderDate = 0;
                    }

                    // On a firm id mismatch the update step is skipped. This window then stays
                    // registered as CheckUpdateWindow, isUpdateFound stays false, and the worker's
                    // completion still opens the login window.
                    if (firmId!= IPRConfig.CURRENT_UPDATE_FIRMER_ID)
                    {
                        MessageBox.Show("当前会员ID与更新会员ID不一致，更新失败");
                        return;
                    }

                    UpdateMainAppExeIfNeeded(localVersion, otaVersion, updateUrl);
                }
            };
            // Sends the local version and the configured firm id, as a long, under the
            // CheckSystemVersion switch; the callback above handles the answer.
            dbControl.AllHttpRequest(new Dictionary<string, object>()
            {
                {"version",localVersion},
                {"currentFirmId",(long)IPRConfig.CURRENT_UPDATE_FIRMER_ID}
            }, Controllers.DBServiceControlSwitch.CheckSystemVersion);
        }
        /// <summary>
        /// 更新主程序
        /// </summary>
        /// <param name="localVersion"></param>
        /// <param name="otaVersion"></param>
        /// <param name="updateUrl"></param>
        private void UpdateMainAppExeIfNeeded(string localVersion, string otaVersion, string updateUrl)
        {
            // From here on, server errors no longer route to HandlerServerErrorException on this
            // window.
            AppDataCenter.SharedInstance.CheckUpdateWindow = null;

            // Version compares part by part as numbers: a local "1.2.9" against "1.2.10" counts as
            // older, so an update is offered, where a plain string comparison would rank it newer.
            // Malformed text makes the Version constructor throw.
            if (new Version(localVersion) < new Version(otaVersion))
            {
                // Set before the prompt so the worker's completion handler does not open the login
                // window while the user decides or after they accept.
                isUpdateFound = true;
                if (Utils.IPRUtil.IsConfirm("系统检测到有新版本:" + otaVersion + ",如果立即更新则会首先退出所有已打开的该客户端,然后执行更新,确定立即更新?", "更新提示"))
                {
                    try
                    {
                        // Every process with the configured name except this one is killed before
                        // the updater starts.
                        Process[] delProcess = Process.GetProcessesByName(IPRConfig.CHECK_UPDATE_KILL_APPNAME);

                        foreach (Process pro in delProcess)
                        {
                            if (Process.GetCurrentProcess().Id != pro.Id)
                            {
                                pro.Kill();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while listing or killing processes is rethrown with its
                        // message prefixed, and the update window is not opened.
                        throw new Exception("清杀已打开该客户端出错：" + ex.Message);
                    }
                    // Opened before this closes: closing the last window ends the program.
                    //启动自动更新窗口
                    new AutoUpdateWindow(updateUrl).Show();
                    // A login window opened before the answer came closes too.
                    if (loginWindow != null)
                    {
                        loginWindow.Close();
                    }
                    this.Close();
                }
                else
                {
                    // Declining the update ends this process at once, without opening the login
                    // window.
                    Process.GetCurrentProcess().Kill();
                }
            }
            else
            {
                // Reached only when the local version is equal to or newer than Ota_version.
                _isCheckUpdateFinish = true;
                //更新服务器IP
                this.GetFontServiceInfo();
            }
        }
        /// <summary>
        /// 获取服务器列表
        /// </summary>
        private void GetFontServiceInfo()
        {
            Controllers.DBServiceControl dbControl = new Controllers.DBServiceControl()
            {
                resultGetServiceHandler = (jsonString) => 
                {
                    // A failed answer leaves every shared list as it was. A successful one clears
                    // both the QS and TS lists first, so an empty result leaves them empty and
                    // FontServiceInfoList unchanged.
                    if (Utils.IPRUtil.IsJsonStringSuccess(jsonString))
                    {
                        List<ServiceInfo2> serviceInfoList = Utils.IPRUtil.JsonToObject<List<ServiceInfo2>>(jsonString, new List<ServiceInfo2>());

                        AppDataCenter.SharedInstance.QSServiceInfoList.Clear();
                        AppDataCenter.SharedInstance.TSServiceInfoList.Clear();

                        if (serviceInfoList != null && serviceInfoList.Count > 0)
                        {
                            foreach (ServiceInfo2 item in serviceInfoList)
                            {
                                // Each entry starts as unused. Types other than QUOTE and TRADE go
                                // into neither list but are still passed to SitesOf.
                                item.IsUsed = false;
                                if (item.Type == (int)ServerType.QUOTE)
                                {
                                    AppDataCenter.SharedInstance.QSServiceInfoList.Add(item);
                                }
                                else if (item.Type == (int)ServerType.TRADE)
                                {
                                    AppDataCenter.SharedInstance.TSServiceInfoList.Add(item);
                                }
                            }
                            // The sites the address window (线路设置) lists.
                            AppDataCenter.SharedInstance.FontServiceInfoList = ServiceInfo.SitesOf(serviceInfoList);
                        }
                    }
                }
            };

            // No parameters are sent; the GetUrlService switch selects the request.
            dbControl.AllHttpRequest(null, Controllers.DBServiceControlSwitch.GetUrlService);
        }
        /// <summary>
        /// 获取服务器IP列表
        /// </summary>
        private void GetFontServiceList()
        {
            // Writes to InfoLabel, so this has to run on the UI thread.
            InfoLabel.Content = "正在检查网络...";
            List<ServiceInfo> list = new List<ServiceInfo>();

            // Ten fixed entries, all with the same HTTP, trade and quote ports. The built list
            // replaces FontServiceInfoList as a whole rather than merging into it.
            list.Add(new ServiceInfo
            {
                HostName = "上饶联通",
                Host = "203.0.113.1",
                HTTPPort = "85",
                TradePort = "9988",
                QuotPort = "8888",
                IsUsed = false
            });
            list.Add(new ServiceInfo
            {
                HostName = "东城电信",
                Host = "203.0.113.2",
                HTTPPort = "85",
                TradePort = "9988",
                QuotPort = "8888",
                IsUsed = false
            });
            list.Add(new ServiceInfo
            {
                HostName = "南昌电信",
                Host = "203.0.113.3",
                HTTPPort = "85",
                TradePort = "9988",
                QuotPort = "8888",
                IsUsed = false
            });
            list.Add(new ServiceInfo
            {
                HostName = "上饶电信",
                Host = "node4.example",
                HTTPPort = "85",
                TradePort = "9988",
                QuotPort = "8888",
                IsUsed = false
            });
            list.Add(new ServiceInfo
            {
                HostName = "山东枣庄",
                Host = "203.0.113.5",
                HTTPPort = "85",
                TradePort = "9988",
                QuotPort = "8888",
                IsUsed = false
            });
            list.Add(new ServiceInfo
            {
                HostName = "大朗机房",
                Host = "node6.example",
                HTTPPort = "85",
                TradePort = "9988",
                QuotPort = "8888",
                IsUsed = false
            });
            list.Add(new ServiceInfo
            {
                HostName = "东莞联通",
                Host = "203.0.113.7",
                HTTPPort = "85",
                TradePort = "9988",
                QuotPort = "8888",
                IsUsed = false
            });
            list.Add(new ServiceInfo
            {
                HostName = "长沙电信",
                Host = "203.0.113.8",
                HTTPPort = "85",
                TradePort = "9988",
                QuotPort = "8888",
                IsUsed = false
            });
            list.Add(new ServiceInfo
            {
                HostName = "深圳机房",
                Host = "203.0.113.9",
                HTTPPort = "85",
                TradePort = "9988",
                QuotPort = "8888",
                IsUsed = false
            });
            list.Add(new ServiceInfo
            {
                HostName = "樟木头电信",
                Host = "203.0.113.10",
                HTTPPort = "85",
                TradePort = "9988",
                QuotPort = "8888",
                IsUsed = false
            });
            AppDataCenter.SharedInstance.FontServiceInfoList = list;
        }
        /// <summary>
        /// 发送Http请求
        /// </summary>
        private void SendHttpRequest()
        {
            // Removing first keeps handlers from piling up when ReapeatReqServer calls this again
            // on each retry; removing a handler that was never added does nothing.
            httpManager.OnSuccess -= OnRequestSuccess;
            httpManager.OnFailed -= OnRequestFailed;
            httpManager.OnFailedWithSender -= OnFailedWithSender;

            // Asks port 88 of the configured HTTP server for its connection status.
            httpManager.startHttpRequest(string.Format("http://{0}:88/con_num_count.php", IPRConfig.HTTP_SERVER_IP), "");
            httpManager.OnSuccess += this.OnRequestSuccess;
            httpManager.OnFailed += this.OnRequestFailed;
            httpManager.OnFailedWithSender += this.OnFailedWithSender;
        }
        /// <summary>
        /// Http请求成功
        /// </summary>
        /// <param name="resultData"></param>
        /// <param name="dataBytes"></param>
        private void OnRequestSuccess(string resultData, byte[] dataBytes)
        {
            // The body is read from the raw bytes as UTF-8 and has its newlines stripped before
            // JSON parsing; resultData is not used.
            string json = Encoding.UTF8.GetString(dataBytes).Replace("\n", "");

            JsonData jsonData = JsonMapper.ToObject(json);
            int CON_STATUS = int.Parse(string.Format("{0}", jsonData["CON_STATUS"]));

            // CON_STATUS 1 starts a fresh load; any other value goes to the retry path.
            if (CON_STATUS == 1)
            {
                // Runs worker_DoWork again, so the version request and the socket connection start
                // a second time. Unlike the first worker, its completion opens login whatever
                // isUpdateFound holds.
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += new DoWorkEventHandler(worker_DoWork);
                worker.RunWorkerCompleted += (sender, e) =>
                {
                    Utils.IPRUtil.ShowWindow<IPRLoginWindow>(ref loginWindow, IPRLoginWindowClassName, null);
                    this.Close();
                };
                //启动线程之前设置报告进度属性才会起作用
                worker.ProgressChanged += (sender, e) =>
                {
                    // The thresholds split 0–100 in quarters, but i only reaches 49, so only the
                    // first two labels ever show: i = 30 gives "加载日志组件".
                    if (e.ProgressPercentage <= 25)
                    {
                        InfoLabel.Content = "检查更新...";
                    }
                    else if (e.ProgressPercentage <= 50)
                    {
                        InfoLabel.Content = "加载日志组件";
                    }
                    else if (e.ProgressPercentage <= 75)
                    {
                        InfoLabel.Content = "加载本地配置";
                    }
                    else if (e.ProgressPercentage <= 100)
                    {
                        InfoLabel.Content = "加载通讯组件";
                    }
                };
                worker.WorkerReportsProgress = true;
                worker.RunWorkerAsync();
            }
            else
            {
                ReapeatReqServer();
            }
        }

        private void OnRequestFailed(string resultData)
        {
            // Both failure events take the same retry path.
            ReapeatReqServer();
        }

        private void OnFailedWithSender(string resultData, object sender)
        {
            ReapeatReqServer();
        }
        /// <summary>
        /// 请求服务器IP列表
        /// </summary>
        private void ReapeatReqServer()
        {
            // While SetServiceConfig returns true the request is sent again, so retries continue
            // until it returns false.
            if (Utils.IPRUtil.SetServiceConfig())
            {
                //发送Http请求
                SendHttpRequest();
            }
            else
            {
                // Marshalled to the UI thread because the dialog, the login window and Close need
                // it; the flag keeps the dialog to one showing even when several failures arrive.
                Utils.IPRUtil.MainThreadInvoke(() => 
                {
                    if (!isAlreadyShowDialog)
                    {
                        isAlreadyShowDialog = true;
                        MessageBox.Show("无可用通讯地址,请手动选择");
                        Utils.IPRUtil.ShowWindow<IPRLoginWindow>(ref loginWindow, IPRLoginWindowClassName, null);
                        this.Close();
                    }
                });
            }
        }
        /// <summary>
        /// 排序服务器IP
        /// </summary>
        private void SortFontServiceList()
        {
            if (AppDataCenter.SharedInstance.FontServiceInfoList != null
                && AppDataCenter.SharedInstance.FontServiceInfoList.Count > 0)
            {
                // Hosts are pinged one after another, each for up to 3000 ms, so ten unreachable
                // hosts can hold this for about 30 s.
                Ping pingSender = new Ping();
                PingOptions options = new PingOptions();
                options.DontFragment = true;

                string data = "";
                // An empty payload, so each echo request carries no data.
                byte[] buffer = Encoding.ASCII.GetBytes(data);
                //超时时间
                int timeout = 3000;

                foreach (ServiceInfo item in AppDataCenter.SharedInstance.FontServiceInfoList)
                {
                    PingReply reply = pingSender.Send(item.Host, timeout, buffer, options); // 第二个参数为超时时间（ms）

                    if (reply.Status == IPStatus.Success)
                    {
                        // RoundtripTime is in milliseconds and becomes the sort key below.
                        item.ResponseTime = reply.RoundtripTime;
                        item.IsValid = true;
                    }
                    else
                    {
                        // A failed host keeps whatever ResponseTime it had before, so IsValid, not
                        // its position after sorting, tells it apart.
                        item.IsValid = false;
                    }
                }
            }
            //排序
            if (AppDataCenter.SharedInstance.FontServiceInfoList != null)
            {
                // Sorts ascending by ResponseTime, even when the list was empty and no ping ran.
                AppDataCenter.SharedInstance.FontServiceInfoList.Sort(CompareResponseTime);
            }
        }
        /// <summary>
        /// 比较延迟时间大小
        /// </summary>
        /// <param name="ser1"></param>
        /// <param name="ser2"></param>
        /// <returns></returns>
        private int CompareResponseTime(ServiceInfo ser1, ServiceInfo ser2)
        {
            // A negative result puts ser1 first: 12 ms against 40 ms gives -28, so the faster host
            // sorts ahead.
            return (int)(ser1.ResponseTime - ser2.ResponseTime);
        }

        public void HandlerServerErrorException()
        {
            // Marshalled to the UI thread because it opens the login window and closes this one.
            Utils.IPRUtil.MainThreadInvoke(() => 
            {
                AppDataCenter.SharedInstance.IsNormalUpdate = false;
                // Unregistering stops a further server error from reaching this window again.
                AppDataCenter.SharedInstance.CheckUpdateWindow = null;
                Utils.IPRUtil.ShowWindow<IPRLoginWindow>(ref loginWindow, IPRLoginWindowClassName, null);
                Close();
            });
        }
    }
}
