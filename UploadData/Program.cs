using System;

using System.Windows.Forms;

namespace UploadData
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Sets up visual styles and GDI+ text rendering before any window is created.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // No main form is passed, so the message loop runs until Application.Exit is called.
            Application.Run();
        }
    }
}
