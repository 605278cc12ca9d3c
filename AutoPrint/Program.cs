using System;
using System.Windows.Forms;

namespace AutoPrint
{
    static class Program
    {
        /// <summary>
        /// The package given on the command line; frmMain opens it when it is created.
        /// </summary>
        public static string open_file;

        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length > 0)
                open_file = args[0];
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
        }
    }
}
