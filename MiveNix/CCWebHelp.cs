using System;
using System.IO;
using System.Windows.Forms;

namespace MiveNix
{
    /// <summary>
    /// Help pane of the wizard: shows a help page of the device driver.
    /// </summary>
    public class CCWebHelp : WebBrowser
    {
        public void SetWebPage(string file)
        {
            Navigate(new Uri(file.Replace('\\', Path.DirectorySeparatorChar)));
        }
    }
}
