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
        private Button buttonBack = new Button();
        private Button buttonNext = new Button();

        public Wizard()
        {
            Text = "Wizard";
            ClientSize = new System.Drawing.Size(760, 480);
            tabControl.SetBounds(4, 4, 752, 436);
            tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            buttonBack.SetBounds(596, 446, 75, 28);
            buttonNext.SetBounds(677, 446, 75, 28);
            buttonBack.Anchor = buttonNext.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonBack.Text = "< Back";
            buttonNext.Text = "Next >";
            buttonBack.Click += (s, e) => Step(-1);
            buttonNext.Click += (s, e) => Step(1);
            Controls.AddRange(new Control[] { tabControl, buttonBack, buttonNext });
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

        private void Step(int Direction)
        {
            int index = tabControl.SelectedIndex + Direction;
            if (index >= 0 && index < tabControl.TabCount) tabControl.SelectedIndex = index;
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
