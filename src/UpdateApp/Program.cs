/*
 * Entry point that opens the FrmAutoUpdate window when given at least one command-line argument,
 * and exits silently otherwise.
 */
using System;
using System.Windows.Forms;

namespace UpdateApp
{
    internal static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        private static void Main(string[] pArgs)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (pArgs.Length == 0) return;
            // Only the first argument is passed; any further arguments are ignored.
            Application.Run(new FrmAutoUpdate(pArgs[0]));
        }
    }
}
