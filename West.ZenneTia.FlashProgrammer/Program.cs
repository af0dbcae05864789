/*
 * Starts the Windows Forms application by enabling visual styles and the default text rendering,
 * then running BasicForm on the STA thread until that form closes.
 */
using System;
using System.Windows.Forms;

namespace West.ZenneTia.FlashProgrammer
{
    static class Program
    {
        private static void ShowSplash()
        {
          
            Application.Run(new SplashForm());
        }


        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new BasicForm());
        }
    }
}
