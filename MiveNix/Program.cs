using System;
using System.Windows.Forms;
using Language;
using System.Xml.XPath;

namespace MiveNix
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            
            // Both calls must come before any window is created, which is why they precede Run.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The main window is created with a null argument.
            Application.Run(new CCWindow(null));
        }
    }
}
