/*
 * Lets the user choose which memory-map sectors to erase and leaves the choice in static
 * BootLoaderLib fields for the caller to read after the dialog closes. Load lists each
 * MemoryMapList entry, ticked, and clears EraseAllPages. OK stores the ticked sectors' indices and
 * count, and sets EraseAllPages when every row is ticked. Cancel closes without writing them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using West.ZenneTia.BootLoaderLibrary;

namespace West.ZenneTia.FlashProgrammer
{
    public class EraseSelect : Form
    {
        /// <summary>
        /// Row count taken at load; the handlers assume the list view holds exactly this many rows,
        /// in map order.
        /// </summary>
        private int _intTotalSectors;
        private System.ComponentModel.IContainer components;
        private Button btnCancel;
        private Button btnOk;
        private CheckBox chkUnselectAll;
        private CheckBox chkSelectAll;
        private ListView lvwMemMap;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;

        public EraseSelect()
        {
            InitializeComponent();
        }

        void EraseSelectFormLoad(object sender, EventArgs e)
        {
            _intTotalSectors = BootLoaderLib.MemoryMapList.Length;
            // Cleared here so that Cancel leaves it false; only OK can set it again.
            BootLoaderLib.EraseAllPages = false;

            for (int cntr = 0; cntr < _intTotalSectors; cntr++)
            {
                var item1 = new ListViewItem(BootLoaderLib.MemoryMapList[cntr].name, 0) {Checked = true};

                var itemString = String.Format("0x {0:X}", BootLoaderLib.MemoryMapList[cntr].dwStartAddress);
                item1.SubItems.Add(itemString);
                // The end address is start plus size, one past the last byte: start 0x8000 and
                // size 0x4000 show "0x C000".
                itemString = String.Format("0x {0:X}", BootLoaderLib.MemoryMapList[cntr].dwStartAddress + BootLoaderLib.MemoryMapList[cntr].dwSectorSize);
                item1.SubItems.Add(itemString);
                itemString = String.Format("0x {0:X}", BootLoaderLib.MemoryMapList[cntr].dwSectorSize);
                item1.SubItems.Add(itemString);
                lvwMemMap.Items.Add(item1);
            }
            chkSelectAll.Checked = true;
        }

        void BtnOkClick(object sender, EventArgs e)
        {
            // Sized for every sector, but only the first SelectedSectorCount entries are filled
            // and the rest stay zero.
            BootLoaderLib.SelectedSectorList = new byte[_intTotalSectors];

            // Every sector ticked erases all pages at once.
            if (lvwMemMap.CheckedItems.Count == _intTotalSectors)
            {
                BootLoaderLib.EraseAllPages = true;
            }

            var count = 0;

            // Ticked rows are packed to the front in list order, and each stores its sector's
            // dwSectorIndex, not the row number.
            for (var cntr = 0; cntr < _intTotalSectors; cntr++)
            {
                if (lvwMemMap.Items[cntr].Checked)
                  BootLoaderLib.SelectedSectorList[count++] = (byte)BootLoaderLib.MemoryMapList[cntr].dwSectorIndex;
            }

            BootLoaderLib.SelectedSectorCount = (uint)count;
            Close();
        }

        private void btnCancel_Click(Object sender, EventArgs e)
        {
            Close();
        }

        private void chkSelectAll_MouseClick(object sender, MouseEventArgs e)
        {
            // Runs on any click, so it ticks every row even when the click unticks Select All.
            chkUnselectAll.Checked = false;
            for (var cntr = 0; cntr < _intTotalSectors; cntr++)
            {
                lvwMemMap.Items[cntr].Checked = true;
            }
        }

        private void chkUnselectAll_MouseClick(object sender, MouseEventArgs e)
        {
            chkSelectAll.Checked = false;
            for (var cntr = 0; cntr < _intTotalSectors; cntr++)
            {
                lvwMemMap.Items[cntr].Checked = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            btnCancel = new Button();
            btnOk = new Button();
            chkUnselectAll = new CheckBox();
            chkSelectAll = new CheckBox();
            lvwMemMap = new ListView();
            columnHeader1 = new ColumnHeader();
            columnHeader2 = new ColumnHeader();
            columnHeader3 = new ColumnHeader();
            columnHeader4 = new ColumnHeader();
            SuspendLayout();
            btnCancel.Location = new Point(341, 310);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 25);
            btnCancel.TabIndex = 8;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(btnCancel_Click);

            btnOk.Location = new Point(260, 310);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(75, 25);
            btnOk.TabIndex = 7;
            btnOk.Text = "OK";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new EventHandler(BtnOkClick);

            chkUnselectAll.AutoSize = true;
            chkUnselectAll.Location = new Point(115, 312);
            chkUnselectAll.Name = "chkUnselectAll";
            chkUnselectAll.Size = new Size(82, 17);
            chkUnselectAll.TabIndex = 6;
            chkUnselectAll.Text = "Unselect All";
            chkUnselectAll.UseVisualStyleBackColor = true;
            chkUnselectAll.MouseClick += new MouseEventHandler(chkUnselectAll_MouseClick);

            chkSelectAll.AutoSize = true;
            chkSelectAll.Location = new Point(12, 312);
            chkSelectAll.Name = "chkSelectAll";
            chkSelectAll.Size = new Size(70, 17);
            chkSelectAll.TabIndex = 5;
            chkSelectAll.Text = "Select All";
            chkSelectAll.UseVisualStyleBackColor = true;
            chkSelectAll.MouseClick += new MouseEventHandler(chkSelectAll_MouseClick);

            lvwMemMap.CheckBoxes = true;
            lvwMemMap.Columns.AddRange(new[] { columnHeader1, columnHeader2, columnHeader3, columnHeader4 });
            lvwMemMap.GridLines = true;
            lvwMemMap.Location = new Point(13, 25);
            lvwMemMap.Name = "lvwMemMap";
            lvwMemMap.Size = new Size(403, 265);
            lvwMemMap.TabIndex = 9;
            lvwMemMap.UseCompatibleStateImageBehavior = false;
            lvwMemMap.View = View.Details;

            columnHeader1.Text = "Name";
            columnHeader1.Width = 100;
            columnHeader2.Text = "Start Address";
            columnHeader2.Width = 100;
            columnHeader3.Text = "End Address";
            columnHeader3.Width = 100;
            columnHeader4.Text = "Size";
            columnHeader4.Width = 80;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(428, 347);
            Controls.Add(lvwMemMap);
            Controls.Add(btnCancel);
            Controls.Add(btnOk);
            Controls.Add(chkUnselectAll);
            Controls.Add(chkSelectAll);
            Name = "EraseSelect";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Select pages for Erase";
            Load += new EventHandler(EraseSelectFormLoad);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
