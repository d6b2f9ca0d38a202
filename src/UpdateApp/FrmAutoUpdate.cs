/*
 * Downloads and installs updated program files listed in a Base64-encoded JSON argument. The
 * constructor decodes that list into UpdateModel entries and shows the first entry flagged
 * IsUpdate. Clicking the button moves the work to a pool thread. That thread walks every flagged
 * entry, downloads it into an Update/cache folder under the current directory, stops matching
 * running processes and copies the file over its SoftwareSavePath. Controls are touched only
 * through Invoke/BeginInvoke from that thread; the first failed entry stops the run, while full
 * success closes the form and exits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace UpdateApp
{
    public partial class FrmAutoUpdate : Form
    {
        private Button Btn_Update;
        private GroupBox Grp_Version;
        private Label Lbl_Down;
        private ProgressBar Pro_Bar;
        private Label Lbl_Version1;
        private Label Lbl_Version2;
        private Label lbl_文件名称;
        private Label lbl_最新版本;
        private Label lbl_当前版本;
        /// <summary>
        /// Filled once by the constructor and then read by the worker thread; entries without
        /// IsUpdate are skipped everywhere.
        /// </summary>
        private List<UpdateModel> listUpdateModel = new List<UpdateModel>();

        public FrmAutoUpdate(string pArgs)
        {
            InitializeComponent();
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // pArgs must be Base64 of UTF-8 JSON; a malformed argument throws here, so the form is
            // never built.
            listUpdateModel = serializer.Deserialize<List<UpdateModel>>(Decrypt(pArgs));
            // Only the first flagged entry is shown; if none is flagged, the labels keep their
            // designer text.
            foreach (var item in listUpdateModel)
            {
                if (item.IsUpdate)
                {
                    lbl_当前版本.Text = item.OldSoftwareVersionNumber;
                    lbl_最新版本.Text = item.NewSoftwareVersionNumber;
                    lbl_文件名称.Text = item.NameOfSoftware;
                    break;
                }
            }
        }

        private void Btn_Update_Click(object sender, EventArgs e)
        {

            // The download blocks until it finishes, so it runs off the UI thread and the form
            // stays free to process the BeginInvoke progress updates.
            ThreadPool.QueueUserWorkItem(t => {
                开始更新方法();
            });
        }
        /// <summary>
        /// 获取Zuexe.exe所在目录
        /// </summary>
        /// <returns></returns>
        public static string Get_ZuexeRunDirectory()
        {
            // This is the process's working directory, which need not be the executable's folder
            // if the launcher sets another one.
            return Directory.GetCurrentDirectory();
        }

        /// <summary>
        /// 根据Path创建文件夹
        /// </summary>
        /// <param name="path">文件夹路径</param>
        public static void CreateDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        public void 开始更新方法()
        {
            try
            {
                // Disabled before any work so a second click cannot start a parallel run; every
                // failure path turns it back on.
                this.Invoke(new Action(() => Btn_Update.Enabled = false));
                foreach (var item in listUpdateModel)
                {
                    if (item.IsUpdate)
                    {
                        try
                        {
                            this.Invoke(new Action(() => {
                                lbl_当前版本.Text = item.OldSoftwareVersionNumber;
                                lbl_最新版本.Text = item.NewSoftwareVersionNumber;
                                lbl_文件名称.Text = item.NameOfSoftware;
                            }));
                            string msg = string.Empty;
                            string 临时保存路径 = Get_ZuexeRunDirectory() + "/Update/cache/";

                            CreateDirectory(临时保存路径);
                            // Example: NameOfSoftware "bin/app.exe" is cached as <current
                            // dir>/Update/cache/app.exe, so entries with the same file name share
                            // one cache path; a stale copy is deleted first.
                            临时保存路径 += Path.GetFileName(item.NameOfSoftware);
                            if (File.Exists(临时保存路径))
                            {
                                File.Delete(临时保存路径);
                            }
                            Console.WriteLine("obj临时保存路径：" + 临时保存路径);
                            Console.WriteLine("DownloadLink：" + item.DownloadLink);
                            Console.WriteLine("SoftwareSavePath：" + item.SoftwareSavePath);
                            // A false result ends the whole run at this entry: later entries are
                            // not attempted, and files already copied stay in place.
                            if (!DownAppFile(临时保存路径, item.DownloadLink, item.SoftwareSavePath, ref msg))
                            {
                                this.BeginInvoke(new Action(() => {
                                    MessageBox.Show($"没有成功下载的文件：{item.NameOfSoftware + msg}", this.Text);
                                    Lbl_Down.Visible = Pro_Bar.Visible = false;
                                    Btn_Update.Enabled = true;
                                }));
                                return;
                            }

                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("异常：" + ex.Message);
                            // The rethrow reaches the outer catch, which shows a second message,
                            // re-enables the button and returns before the completion message.
                            throw;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("异常：" + ex.Message);
                this.BeginInvoke(new Action(() => Btn_Update.Enabled = true));
                return;
            }
            // Reached only when every flagged entry was copied; Close raises FormClosing, which
            // exits the application.
            this.Invoke(new Action(() => { MessageBox.Show("更新完成，请重新打开！"); }));
            this.Invoke(new Action(Close));
        }

        /// <summary>
        /// Returns true only when p下载地址 was downloaded to p临时保存路径 and copied over p软件保存路径. Download
        /// and copy failures set pmsg, but an unexpected exception is only written to the console.
        /// </summary>
        public bool DownAppFile(string p临时保存路径, string p下载地址, string p软件保存路径, ref string pmsg)
        {
            bool b_flag = false;
            double objpos = 0;
            try
            {

                if (File.Exists(p临时保存路径))
                {
                    try
                    {
                        File.Delete(p临时保存路径);
                    }
                    catch
                    {

                    }
                }
                // A maximum of 100 matches ProgressPercentage, which is assigned to Value
                // unchanged.
                this.BeginInvoke(new Action(() => Pro_Bar.Maximum = 100));
                CreateDirectory(Path.GetDirectoryName(p临时保存路径));

                bool downloadFailed = false;
                using (WebClient wb = new WebClient())
                {
                    objpos = 1;
                    // 创建一个ManualResetEventSlim对象
                    ManualResetEventSlim downloadCompleted = new ManualResetEventSlim(false);
                    objpos = 2;
                    wb.DownloadProgressChanged += (sender, e) => {
                        Console.WriteLine("进度" + e.ProgressPercentage);
                        objpos = 3;
                        this.BeginInvoke(new Action(() => Pro_Bar.Value = e.ProgressPercentage));
                        objpos = 4;
                    };
                    objpos = 5;
                    // Runs once per download, whether it succeeded, failed or was cancelled; an
                    // error is only recorded in downloadFailed, and Set releases the wait in every
                    // case.
                    wb.DownloadFileCompleted += (sender, e) => {
                        objpos = 6;
                        if (e.Error != null)
                        {
                            Console.WriteLine($"文件下载失败：" + e.Error.Message);
                            downloadFailed = true;
                        }
                        objpos = 10;
                        // 发送通知告诉主线程文件下载已完成
                        downloadCompleted.Set();
                        objpos = 11;
                    };
                    objpos = 12;
                    // The wait that follows turns this asynchronous call into a blocking one, so
                    // the WebClient is not disposed before the transfer completes; the handlers
                    // never read the token argument.
                    wb.DownloadFileAsync(new Uri(p下载地址), p临时保存路径, downloadCompleted);
                    objpos = 13;
                    // 等待文件下载完成
                    downloadCompleted.Wait();
                    objpos = 14; 
                   
                }
                //删除为0KB的文件
                try
                {
                    // A failed transfer can leave an empty file behind; removing it lets the
                    // existence check below treat that case as a failure.
                    if (File.Exists(p临时保存路径) && new FileInfo(p临时保存路径).Length == 0) File.Delete(p临时保存路径);
                }
                catch
                {
              
                }
                if (downloadFailed || !File.Exists(p临时保存路径))
                {
                    pmsg = "文件下载失败";
                    return false;
                }
                //文件夹路径
                string folderPath = Path.GetDirectoryName(p软件保存路径);
                // 检查文件夹是否存在，如果不存在则创建它
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
             
                try
                {
                    while (true)
                    {
                        // Processes are matched first by file name without extension, then by the
                        // exact full path of the main module (case-sensitive Equals), so a
                        // same-named program elsewhere keeps running.
                        System.Diagnostics.Process[] proc = System.Diagnostics.Process.GetProcessesByName(Path.GetFileNameWithoutExtension(p软件保存路径));
                        if (proc.Length > 0)
                        {
                            bool killed = false;
                            //杀死进程
                            foreach (System.Diagnostics.Process item in proc)
                            {
                                //找到本机的
                                if (item.MainModule.FileName.Equals(p软件保存路径) == true)
                                {
                                    item.Kill();
                                    killed = true;
                                    System.Threading.Thread.Sleep(1000);
                                }
                            }
                            // The loop repeats after each round of kills, pausing one second per
                            // killed process, until no process has that name or none of them has
                            // the target path.
                            if (!killed)
                            {
                                break;
                            }
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }

                    try
                    {
                        File.Delete(p软件保存路径);
                    }
                    catch
                    {
                        try
                        {
                            // If the old file cannot be deleted, it is renamed aside in the same
                            // folder under a millisecond timestamp to free the name. A failed
                            // rename is only logged, and the copy below then throws into the
                            // catch.
                            File.Move(p软件保存路径, Path.Combine(folderPath, ConvertDateTimeToInt(DateTime.Now).ToString() + "此文件可删除"));
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("移动异常：" + ex.Message);
                        }
                    }
                    File.Copy(p临时保存路径, p软件保存路径, true);
                    b_flag = true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show("更新异常：" + ex.Message);

                    pmsg = "更新失败，请关闭正在打开程序后在进行更新，否则无法覆盖原文件！";
                    b_flag = false;
                }
                // The cached download is deleted after both a successful and a failed copy; an
                // exception here lands in the outer catch and makes the result false even after a
                // copy.
                File.Delete(p临时保存路径);
            }
            catch (Exception ex)
            {
                Console.WriteLine("下载异常：" + ex.Message);
                b_flag = false;
            }
            return b_flag;
        }

        public long ConvertDateTimeToInt(System.DateTime time)
        {
            // The epoch is shifted into local time so it can be subtracted from local values such
            // as DateTime.Now. Example: 1.5 seconds after that start gives 15,000,000 ticks /
            // 10,000 = 1500.
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0, 0));
            return (time.Ticks - startTime.Ticks) / TimeSpan.TicksPerMillisecond;            //除10000调整为13位 
        }
        public long ConvertDateTimeToInt10(System.DateTime time)
        {
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0, 0));
            // Same as above but in whole seconds: 1.5 seconds gives 15,000,000 / 10,000,000 = 1,
            // truncated.
            return (time.Ticks - startTime.Ticks) / TimeSpan.TicksPerSecond;
        }
        public string encryption(string str)
        {
            // Plain Base64 of the UTF-8 bytes, the inverse of Decrypt; no key is involved.
            byte[] byteArray = System.Text.Encoding.UTF8.GetBytes(str);
            return Convert.ToBase64String(byteArray);
        }
        /// <summary>
        /// 加密后解密  用于解密C#加密的string
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public string Decrypt(string str)
        {
            // Throws FormatException when str is not valid Base64.
            byte[] outputb = Convert.FromBase64String(str);
            return System.Text.Encoding.UTF8.GetString(outputb);
        }

        private void FrmAutoUpdate_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Disposes the form, then ends the message loop and the application; a successful run
            // reaches this through Close in 开始更新方法.
            Dispose(true);
            Application.ExitThread();
            System.Windows.Forms.Application.Exit();
            GC.Collect();//垃圾回收
            GC.WaitForPendingFinalizers();//垃圾回收
        }
    }
}
