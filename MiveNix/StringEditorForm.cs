/*
 * Builds a fixed-size dialog with a scrolling multiline box preloaded with the given text and an
 * OK button. The box is public so that the edited text can be read back from it.
 */
using System.Windows.Forms;

namespace MiveNix
{
    /// <summary>
    /// Property-grid dialog for editing a longer text, such as a control's comment.
    /// </summary>
    public class StringEditorForm : Form
    {
        public TextBox textBox1 = new TextBox();
        private Button buttonOK = new Button();

        public StringEditorForm(string Text)
        {
            this.Text = "Edit Text";
            ClientSize = new System.Drawing.Size(400, 260);
            textBox1.Multiline = true;
            textBox1.ScrollBars = ScrollBars.Vertical;
            textBox1.SetBounds(8, 8, 384, 208);
            // A null text opens as an empty box.
            textBox1.Text = Text ?? "";
            buttonOK.SetBounds(317, 224, 75, 28);
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            Controls.Add(textBox1);
            Controls.Add(buttonOK);
            // The box keeps AcceptsReturn false, so Enter in it presses OK instead of starting a
            // new line.
            AcceptButton = buttonOK;
        }
    }
}
