using System.Windows.Forms;

namespace MiveNix
{
    /// <summary>
    /// Steps through the layout's WizardWindow, one tab page per step. Closing only hides it,
    /// because its controls stay registered with the control manager.
    /// </summary>
    public class Wizard : Form
    {
        private TabControl tabControl = new TabControl();

        public Wizard()
        {
            Text = "Wizard";
            ClientSize = new System.Drawing.Size(760, 480);
            tabControl.Dock = DockStyle.Fill;
            Controls.Add(tabControl);
        }

        public void ClearTabs()
        {
            tabControl.TabPages.Clear();
        }

        public TabPage AddTab(string Name)
        {
            TabPage page = new TabPage(Name);
            tabControl.TabPages.Add(page);
            return page;
        }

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
