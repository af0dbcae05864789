/*
 * Shows the splash image from the resources in a borderless, centred window that is sized to the
 * image and kept out of the taskbar.
 */
using System.Drawing;
using System.Windows.Forms;
using West.ZenneTia.FlashProgrammer.Properties;

namespace West.ZenneTia.FlashProgrammer
{
    /// <summary>
    /// A borderless window showing the splash image.
    /// </summary>
    public class SplashForm : Form
    {
        public SplashForm()
        {
            Image splash = Resources.Splash;
            BackgroundImage = splash;
            // The client area matches the image, so the background shows once, untiled.
            ClientSize = splash.Size;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Name = "SplashForm";
        }
    }
}
