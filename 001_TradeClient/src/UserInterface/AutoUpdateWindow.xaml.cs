/*
 * Downloads an update archive over HTTP and shows its progress. It then unpacks the archive into a
 * temp folder and hands the file replacement to a generated batch script before the process exits.
 * The one-argument constructor builds the full address and hooks Loaded. Loaded checks the file
 * name, sets zipFilepath and starts a task that runs DownloadFile. DownloadFile reads the body on
 * a thread-pool thread and pushes progress to the UI through Dispatcher. A further task then runs
 * UnZipFile, which fills filePathList, and CopyUnzipFileToProgramFolder, which reads it. Failures
 * in the worker code show the message, call CleanUp and exit with code 1.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using System.Threading;
using System.Threading.Tasks;
using TradeClient.Utils;

namespace TradeClient.UserInterface
{
    public partial class AutoUpdateWindow : Window
    {
        /// <summary>
        /// Only the one-argument constructor sets this and hooks Loaded, so a window built with the
        /// parameterless constructor never starts a download.
        /// </summary>
        private string updateUrl = "";
       

        private string tempDirectory = Environment.GetEnvironmentVariable("TEMP") + "\\Temp";//下载后的更新包的路径

        private string zipFilepath = "";//更新包保存的文件路径
        /// <summary>
        /// Full paths of the extracted files, added by UnZipFile in archive order and read by
        /// CopyUnzipFileToProgramFolder to build one copy and one delete command per file.
        /// </summary>
        private List<string> filePathList = new List<string>();
        public AutoUpdateWindow()
        {
            InitializeComponent();
        }

        public AutoUpdateWindow(string updateUrl)
        {
            InitializeComponent();

            this.updateUrl = "http://" + IPRConfig.HTTP_SERVER_IP + ":" + IPRConfig.PORT_HTTP + updateUrl;//全路径
            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);


        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            BottomLabel.Content = "版权所有：" + TradeClient.Properties.Resources.MyAppName;
            // Lets the window be dragged with the left mouse button anywhere on it.
            this.MouseLeftButtonDown += (dragSender, dragArgs) => { this.DragMove(); };

            // Cancel ends the whole process after confirmation, not just the window, even while
            // download or unpack threads are still running.
            Cancel.Click += (cancelSender, cancelArgs) =>
            {
                if (IPRUtil.IsConfirm("确定退出系统", "提示框"))
                {
                    Environment.Exit(0);
                }
            };

            if (string.IsNullOrEmpty(updateUrl)) 
            {
                MessageBox.Show("传入参数非法updateUrl = " + updateUrl);
                Close();
                return;
            }
            string fileName = updateUrl.Substring(updateUrl.LastIndexOf("/") + 1);
            if (string.IsNullOrEmpty(fileName))
            {
                MessageBox.Show("更新失败：下载的文件名为空！");
                Close();
                return;
            }
            if (tempDirectory.Length > 0 && !Directory.Exists(tempDirectory))
            {
                //存放更新包的文件夹
                Directory.CreateDirectory(tempDirectory);

            }

            // The archive and the extracted entries share tempDirectory, which is the folder the
            // batch script later removes with rd.
            zipFilepath = Path.Combine(tempDirectory, fileName);
            // The download starts off the UI thread so the window keeps repainting. This catch
            // only sees errors thrown before DownloadFile queues its work item, such as a failing
            // GetResponse; read errors are caught inside the work item.
            Task task = new Task(() =>
            {
                try
                {
                    DownloadFile();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error =>>" + ex.Message);
                    CleanUp();
                    Environment.Exit(1);
                }
            });
            task.Start();
            
        }


        /// <summary>
        /// 下载更新包
        /// </summary>
        public void DownloadFile()
        {

            //是否拥有写权限 
            if (!IPRUtil.HasWritePermissionOnDir(AppDomain.CurrentDomain.BaseDirectory))
            {

                // The base directory is checked because killmyself.bat is written there later;
                // Exit ends the process here, so the request is never sent.
                MessageBox.Show("没有文件读写权限，请右键以管理员身份运行！");
                Environment.Exit(1);
            }


            //创建一个请求
            WebRequest webRequest = WebRequest.Create(updateUrl);
            //发送请求，并返回请求的响应数据
            //把响应数据转换为流数据
            WebResponse respone = webRequest.GetResponse();
            //给进度条设置最大值
            //使用进度条的调度器线程，来执行设置界面的语句
            pgbUpdate.Dispatcher.Invoke(new Action<double>(SetProgressMaximum), respone.ContentLength);
            // The body is read on a pool thread, so the task that called DownloadFile finishes
            // right after queueing and cannot catch errors from this block.
            ThreadPool.QueueUserWorkItem(new WaitCallback((object state) =>
                           {
                           try
                           {
                               //写入数据到本地文件流中
                               using (Stream responeStream = respone.GetResponseStream())
                               {
                                   using (Stream fileStream = new FileStream(zipFilepath, FileMode.Create))
                                   {
                                       // 创建读取流数据的缓冲区
                                       byte[] buffer = new byte[1024];
                                       // Running byte total, pushed to the bar after each chunk of
                                       // up to 1024 bytes; the bar's maximum is ContentLength, so
                                       // SetProgressBar turns it into a percentage.
                                       long allReadLength = 0; //计算读取数据的累计值
                                       //读取数据，并返回读取了多少个字符
                                       int length = responeStream.Read(buffer, 0, buffer.Length);
                                       // Read returns 0 only at the end of the body, and each pass
                                       // writes exactly the bytes it read.
                                       while (length > 0)
                                       {
                                           //读取了多少个字节

                                           fileStream.Write(buffer, 0, length);
                                           //累积值
                                           allReadLength += length;
                                           //刷新进度条，把进度条当计数器用
                                           pgbUpdate.Dispatcher.Invoke(new Action<double>(SetProgressBar), allReadLength);
                                           //再次读取数据

                                           length = responeStream.Read(buffer, 0, buffer.Length);
                                       }
                                   }
                               }

                               // By here the using blocks have closed the file, which UnZipFile
                               // must reopen. The two sleeps only keep each screen on view for a
                               // while.
                               Thread.Sleep(2000);

                               // Panels are switched through Dispatcher because WPF elements may
                               // only be changed on the thread that owns them.
                               LoadPercentLabel.Dispatcher.Invoke(new Action<StackPanel, StackPanel>(SetLoadPercentLabel), DownLoadStackPanel, UpdateStackPanel);
                               Thread.Sleep(3000);

                               //使用线程 , 进行客户端升级
                               //Create a task and supply a user delegate by using a lambda expression.
                               Task task = new Task(() =>
                               {
                                   try
                                   {
                                       // Order matters: UnZipFile fills filePathList, and copying
                                       // first would generate a script with no copy or delete
                                       // commands.
                                       UnZipFile(); //解压文件
                         
                                       //拷贝解压后的文件到当前文件夹下
                                       CopyUnzipFileToProgramFolder();

                                   }
                                   catch (Exception ex)
                                   {
                                       MessageBox.Show("Error =>>" + ex.Message);
                                       CleanUp();
                                       Environment.Exit(1);
                                   }

                               });

                               task.Start();

                           }
                           catch (Exception ex)
                           {
                               //下载中断或写文件出错
                               MessageBox.Show("Error =>>" + ex.Message);
                               CleanUp();
                               Environment.Exit(1);
                           }
                           }));
        }

        /// <summary>
        /// 设置进度条的最大值，需要注意的是，此句代码语句的上下文环境是UI线程。
        /// </summary>
        /// <param name="maxValue"></param>
        private void SetProgressMaximum(double maxValue)
        {
            pgbUpdate.Maximum = maxValue;
        }

        public void SetProgressBar(double value)
        {
            pgbUpdate.Value = value;
            // Example: 1023 bytes of 2048 gives 49.95, which the "0" format rounds to "50".
            LoadPercentLabel.Content = "已下载" + (value / pgbUpdate.Maximum * 100).ToString("0") + "%";
        }

        /// <summary>
        /// The first panel is collapsed so it takes no layout space, and the second is made
        /// visible.
        /// </summary>
        private void SetLoadPercentLabel(StackPanel hiddenPanel, StackPanel shownPanel)
        {
            hiddenPanel.Visibility = Visibility.Collapsed;
            shownPanel.Visibility = Visibility.Visible;
        }

        private void UnZipFile()
        {
            try
            {
                //从解压缩包中读取
                using (ZipInputStream zipStream = new ZipInputStream(File.OpenRead(this.zipFilepath)))
                {
                    //每个压缩包里的文件都是以ZipEntry的方式存在的
                    ZipEntry theEntry;
                    // GetNextEntry returns null after the last entry, and zipStream.Read returns
                    // only the current entry's bytes, so the inner loop stops at each entry's end.
                    while ((theEntry = zipStream.GetNextEntry()) != null)
                    {
                        //创建当前ZipEntry的目录，文件保留其在更新包中的子文件夹
                        string fileName = Path.GetFullPath(Path.Combine(tempDirectory, theEntry.Name));
                        string directoryName = Path.GetDirectoryName(fileName);
                        // An entry resolving outside the temp folder aborts the whole extraction.
                        // The appended separator keeps a sibling folder with the same prefix from
                        // passing: with D:\T\Temp, the entry "..\TempOld\a.dll" resolves to
                        // D:\T\TempOld\a.dll and throws.
                        if (!fileName.StartsWith(Path.GetFullPath(tempDirectory) + Path.DirectorySeparatorChar))
                        {
                            throw new Exception("文件不在更新包目录内：" + theEntry.Name);
                        }
                        // Parent folders are created for every entry because an archive may list
                        // nested files without separate directory entries.
                        if (directoryName.Length > 0 && !Directory.Exists(directoryName))
                        {
                            Directory.CreateDirectory(directoryName);

                        }

                        //创建文件（目录条目只建目录）
                        if (theEntry.IsFile)
                        {
                            // Only file entries are recorded, so directory entries just create
                            // folders and are never copied or deleted one by one.
                            filePathList.Add(fileName);
                            using (FileStream streamWriter = File.Create(fileName))
                            {
                                byte[] data = new byte[2048];
                                while (true)
                                {
                                    int size = zipStream.Read(data, 0, data.Length);
                                    if (size > 0)
                                    {
                                        streamWriter.Write(data, 0, size);
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                throw new Exception("解压缩更新包出错：" + ex.Message);
               
            }
        }

        /// <summary>
        /// 拷贝解压后的文件到当前文件夹下
        /// </summary>
        private void CopyUnzipFileToProgramFolder()
        {

            //创建一个没自毁的BAT处理程序，实现自动覆盖更新，并自动删除更新包文件夹
            //替换更新文件与删除更新包文件夹
            //使用自毁程序，先启动自毁功能，再执行拷贝覆盖与删除操作
            string filepath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "killmyself.bat");

            //使用using来防止资源内存释放
            using (StreamWriter sw = new StreamWriter(filepath, false, Encoding.Default))
            {
                // Each extracted file adds one xcopy line to copyStr and one del line to
                // removeStr.
                string copyStr = string.Empty;
                string removeStr = string.Empty;

                int count = filePathList.Count();

                for (int i = 0; i < count; i++)
                {
                    //文件拷贝到程序目录下与更新包中相同的子文件夹
                    string targetDirectory = Path.GetDirectoryName(Environment.CurrentDirectory + filePathList[i].Substring(Path.GetFullPath(tempDirectory).Length));
                    // The part after the temp folder prefix is appended to the current directory.
                    // With temp D:\T\Temp and file D:\T\Temp\bin\a.dll, this gives \bin\a.dll, and
                    // D:\App\bin is created so xcopy copies into an existing folder.
                    Directory.CreateDirectory(targetDirectory);
                    // /y overwrites without prompting and /v verifies each copy. The quotes allow
                    // spaces, and the verbatim line break puts each command on its own line.
                    copyStr += string.Format(@"xcopy /y/v ""{0}"" ""{1}"" 
                        ", filePathList[i], targetDirectory);

                    removeStr += string.Format(@"del /f/q ""{0}"" 
                        ", filePathList[i]);
                }

                // The script repeats deleting the running program's file until that succeeds,
                // which can only happen after this process exits. It then copies the new files,
                // deletes the archive and the extracted files, removes the temp folder, starts the
                // program by the app domain's friendly name and deletes itself through %0.
                string script = string.Format(@"     
                        @echo off
                        :selfkill
                        attrib -a -r -s -h ""{0}""
                        del ""{0}""
                        if exist ""{0}"" goto selfkill
                        {2}
                        del /f/q ""{1}""
                        {4}
                        rd ""{1}"" 
                        start {0}
                        del %0", AppDomain.CurrentDomain.FriendlyName, zipFilepath, copyStr, Directory.GetCurrentDirectory(), removeStr);

                sw.WriteLine(script);
            }

            //启动拷贝覆盖的批处理文件
            var processInfo = new ProcessStartInfo(filepath) { WindowStyle = ProcessWindowStyle.Hidden };
            // The script runs with a hidden window, and its delete loop waits for the Exit below
            // to release the program file.
            Process.Start(processInfo);

            Environment.Exit(0);   //把进程以当前退出代码终止  注意主程序退出之前要关闭所有打开的Form程序  (0)表示成功终止else(n)else为异常响应导致程序终止；
        }

        private void CleanUp()
        {
            // CleanUp is called from worker threads, so the delete and Close are marshalled onto
            // the UI thread.
            IPRUtil.RunOnUIThread(() =>
            {
                //If the file still exists, delete it 
                //throws if the file is contained in use
                if (File.Exists(zipFilepath)) File.Delete(zipFilepath);
                Close();
            });
        }
    }
}
