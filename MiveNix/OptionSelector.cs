using System.Windows.Forms;

namespace MiveNix
{
    /// <summary>
    /// Window holding the controls of the layout's OptionWindow. Closing only hides it, because
    /// its controls stay registered with the control manager.
    /// </summary>
    public class OptionSelector : Form
    {
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }
    }
}
