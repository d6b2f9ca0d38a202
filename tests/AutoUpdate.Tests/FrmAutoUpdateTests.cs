/*
 * Tests the update form against a local HTTP server started per test instance, which serves fixed
 * bytes at /tool.bin and 404 for every other path. Each test builds a form from a JSON list passed
 * through the form's own encryption, runs download or update work on a worker thread while the
 * test thread pumps messages, then checks files, labels and form state. The constructor sets a
 * static cross-thread check that one test turns off. Dispose stops the server and deletes the
 * temporary folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using UpdateApp;
using Xunit;

namespace AutoUpdate.Tests
{
    public class FrmAutoUpdateTests : IDisposable
    {
        private static readonly byte[] NewBytes = Encoding.UTF8.GetBytes("new version 2.0");
        /// <summary>
        /// Unique per test instance, so tests never share files; it is created only by the tests
        /// that need it.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "autoupdate-" + Guid.NewGuid().ToString("N"));
        private readonly HttpListener listener = new HttpListener();
        private readonly string baseUrl;

        public FrmAutoUpdateTests()
        {
            // With this on, any control touched from the worker throws; OnWorker captures that and
            // the tests assert it is null. It is static, so each new instance turns it back on
            // after the blocked-cache test sets it false.
            Control.CheckForIllegalCrossThreadCalls = true;
            // Binding to port 0 lets the system pick a free port, which is read and released
            // before the listener claims it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            baseUrl = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Closing the listener in Dispose makes GetContext throw, which ends the loop and lets
        /// this background thread finish quietly.
        /// </summary>
        private void Serve()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    if (context.Request.Url.AbsolutePath == "/tool.bin")
                        context.Response.OutputStream.Write(NewBytes, 0, NewBytes.Length);
                    else
                        context.Response.StatusCode = 404;
                    context.Response.Close();
                }
            }
            catch (Exception) { }
        }

        public void Dispose()
        {
            listener.Close();
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        private static FrmAutoUpdate NewForm(string json)
        {
            // A throwaway form supplies the encryption routine; it is disposed as soon as the
            // encrypted list has been handed to the real form.
            using (var empty = new FrmAutoUpdate("W10=")) // the argument for "[]"
                return new FrmAutoUpdate(empty.encryption(json));
        }

        private static FrmAutoUpdate Shown(string json)
        {
            FrmAutoUpdate form = NewForm(json);
            form.Show();
            return form;
        }

        private string Item(string name, string savePath)
        {
            // Builds a one-item list marked for update whose link is baseUrl plus the name, so
            // only "tool.bin" downloads real bytes.
            return $"[{{\"NameOfSoftware\":\"{name}\",\"DownloadLink\":\"{baseUrl + name}\",\"SoftwareSavePath\":\"{savePath}\",\"IsUpdate\":true}}]";
        }

        private static string CachePath(string name)
        {
            return FrmAutoUpdate.Get_ZuexeRunDirectory() + "/Update/cache/" + name;
        }

        // Runs the job on a worker thread, as the button does. The test thread is the form's UI thread:
        // meanwhile it runs what the worker hands it, and a timer closes each message box.
        private static Exception OnWorker(Action job)
        {
            Exception error = null;
            var worker = new Thread(() => { try { job(); } catch (Exception ex) { error = ex; } });
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) => {
                    // Collects every open window except the update form, such as message boxes,
                    // and closes each through BeginInvoke on its own thread.
                    foreach (Form box in Application.OpenForms.OfType<Form>().Where(f => !(f is FrmAutoUpdate)).ToList())
                        box.BeginInvoke(new Action(box.Close));
                };
                timer.Start();
                worker.Start();
                DateTime end = DateTime.Now.AddSeconds(30);
                // Waits 10 ms at a time and pumps messages in between, so invokes the worker posts
                // to this thread can run; the assert fails the test after 30 seconds.
                while (!worker.Join(10))
                {
                    Assert.True(DateTime.Now < end, "the worker did not end");
                    Application.DoEvents();
                }
                // A last pump handles anything the worker posted just before it ended.
                Application.DoEvents();
            }
            return error;
        }

        private bool Down(string name, string savePath, out string msg)
        {
            string message = string.Empty;
            bool ok = false;
            // The empty list gives a shown form with no items; the ref message is set inside the
            // lambda and copied out after the worker ends.
            using (var form = Shown("[]"))
                Assert.Null(OnWorker(() => ok = form.DownAppFile(CachePath(name), baseUrl + name, savePath, ref message)));
            msg = message;
            return ok;
        }

        [Fact]
        public void Start_ShowsFirstItemMarkedForUpdate()
        {
            // The first item has IsUpdate false, so the labels must come from the second item,
            // b.exe.
            using (var form = NewForm("[{\"NameOfSoftware\":\"a.exe\",\"OldSoftwareVersionNumber\":\"0.1\",\"NewSoftwareVersionNumber\":\"0.2\",\"IsUpdate\":false}," +
                                      "{\"NameOfSoftware\":\"b.exe\",\"OldSoftwareVersionNumber\":\"1.0\",\"NewSoftwareVersionNumber\":\"2.0\",\"IsUpdate\":true}]"))
            {
                Assert.Equal("1.0", form.Controls.Find("lbl_当前版本", true)[0].Text);
                Assert.Equal("2.0", form.Controls.Find("lbl_最新版本", true)[0].Text);
                Assert.Equal("b.exe", form.Controls.Find("lbl_文件名称", true)[0].Text);
            }
        }

        [Fact]
        public void DownAppFile_InstallsIntoNewFolderAndClearsCache()
        {
            string savePath = Path.Combine(dir, "new", "tool.bin");

            Assert.True(Down("tool.bin", savePath, out _));

            Assert.Equal(NewBytes, File.ReadAllBytes(savePath));
            Assert.False(File.Exists(CachePath("tool.bin")));
        }

        [Fact]
        public void UpdateMethod_InstallsAndClosesFromUiThread()
        {
            string savePath = Path.Combine(dir, "tool.bin");
            FrmAutoUpdate form = Shown(Item("tool.bin", savePath));

            Assert.Null(OnWorker(form.开始更新方法));

            Assert.Equal(NewBytes, File.ReadAllBytes(savePath));
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void UpdateMethod_BlockedCacheFolderKeepsWindowOpen()
        {
            Directory.CreateDirectory(dir);
            // A plain file named Update occupies the path the cache folder would take, so creating
            // the folder fails once the current directory is moved here.
            File.WriteAllText(Path.Combine(dir, "Update"), "a file where the cache folder goes");
            string current = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(dir);
            // The catches show their message boxes on the worker, and Mono's loop for them takes this window's handle there.
            Control.CheckForIllegalCrossThreadCalls = false;
            try
            {
                using (FrmAutoUpdate form = Shown(Item("tool.bin", Path.Combine(dir, "tool.bin"))))
                {
                    Assert.Null(OnWorker(form.开始更新方法));

                    Assert.False(form.IsDisposed);
                    // The update button is enabled again after the failure, so the user can retry.
                    Assert.True(form.Controls.Find("Btn_Update", true)[0].Enabled);
                }
            }
            finally
            {
                Directory.SetCurrentDirectory(current);
            }
        }

        [Fact]
        public void DownAppFile_EndsRunningProgramAndReplacesIt()
        {
            Directory.CreateDirectory(dir);
            string savePath = Path.Combine(dir, "slp");
            // Runs a copy of /bin/sleep for 600 seconds from the save path; this needs a Unix-like
            // system with chmod.
            File.Copy("/bin/sleep", savePath);
            Process.Start("chmod", "+x " + savePath).WaitForExit();
            Process running = Process.Start(savePath, "600");
            Thread.Sleep(500);
            try
            {
                string msg;
                bool ok = Down("tool.bin", savePath, out msg);

                // The download must end the program holding the file before replacing it; the
                // finally kills it if it is still running.
                Assert.True(running.WaitForExit(5000));
                Assert.True(ok, msg);
                Assert.Equal(NewBytes, File.ReadAllBytes(savePath));
            }
            finally
            {
                if (!running.HasExited) running.Kill();
            }
        }

        [Fact]
        public void DownAppFile_FailedLinkKeepsOldFile()
        {
            Directory.CreateDirectory(dir);
            string savePath = Path.Combine(dir, "kept.bin");
            File.WriteAllText(savePath, "old");

            string msg;
            // missing.bin gets a 404, so the download fails and the message is checked.
            Assert.False(Down("missing.bin", savePath, out msg));

            Assert.Equal("文件下载失败", msg);
            Assert.Equal("old", File.ReadAllText(savePath));
        }

        [Fact]
        public void TimeStamps_CountFromLocalUnixEpoch()
        {
            using (var form = NewForm("[]"))
            {
                // A time 1500 ms after local midnight of 1 January 1970 yields 1500 in
                // milliseconds and 1 in seconds, since the half second is dropped.
                DateTime time = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1)).AddMilliseconds(1500);
                Assert.Equal(1500, form.ConvertDateTimeToInt(time));
                Assert.Equal(1, form.ConvertDateTimeToInt10(time));
            }
        }
    }
}
