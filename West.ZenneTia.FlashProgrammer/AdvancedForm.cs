using System;
using System.Drawing;
using System.Windows.Forms;
using West.ZenneTia.BootLoaderLibrary;
using West.ZenneTia.FlashProgrammer.Properties;

namespace West.ZenneTia.FlashProgrammer
{
    /// <summary>
    /// The basic form plus Erase Selected: the user picks the sectors to erase in EraseSelect,
    /// then the file is written.
    /// </summary>
    public class AdvancedForm : BasicForm
    {
        private Button btnEraseSelected;

        public AdvancedForm()
        {
            btnEraseSelected = new Button();
            // Beside Write Program, whose place and size the form has already scaled.
            btnEraseSelected.Location = new Point(btnWrite.Right + 8, btnWrite.Top);
            btnEraseSelected.Size = btnWrite.Size;
            btnEraseSelected.TabIndex = 7;
            btnEraseSelected.Text = Resources.EraseSelectedButtonName;
            btnEraseSelected.UseVisualStyleBackColor = true;
            btnEraseSelected.Click += new EventHandler(btnEraseSelected_Click);
            Controls.Add(btnEraseSelected);
            Name = "AdvancedForm";
        }

        private void btnEraseSelected_Click(object sender, EventArgs e)
        {
            // EraseSelect fills the list only on OK, so a list still null means it was cancelled.
            BootLoaderLib.SelectedSectorList = null;
            using (EraseSelect eraseSelect = new EraseSelect())
            {
                eraseSelect.ShowDialog(this);
            }
            if (BootLoaderLib.SelectedSectorList != null)
                StartWrite();
        }
    }
}
