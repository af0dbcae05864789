/*
 * Fills a tree with the data items a control may link to and returns the one the user picked.
 * SetDataManagerAndDataItem builds the tree and marks the current link before the dialog is shown.
 * GetSelectedItem is read after the dialog closes and returns the item held in the selected node's
 * Tag.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DataController;

namespace CCUtils
{
    /// <summary>
    /// Property-grid dialog that picks the data item a control is linked to, among the items of
    /// the types the control supports, listed by group.
    /// </summary>
    public class DataSelector : Form
    {
        private TreeView treeView = new TreeView();
        private Button buttonOK = new Button();
        private Button buttonCancel = new Button();

        public DataSelector()
        {
            Text = "Select Data";
            ClientSize = new System.Drawing.Size(320, 400);
            treeView.SetBounds(8, 8, 304, 346);
            treeView.HideSelection = false;
            buttonOK.SetBounds(156, 362, 75, 28);
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            buttonCancel.SetBounds(237, 362, 75, 28);
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { treeView, buttonOK, buttonCancel });
            // Enter and Escape close the dialog through the two buttons, giving DialogResult.OK or
            // DialogResult.Cancel.
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
        }

        public void SetDataManagerAndDataItem(DataManager DataManagerHandle, DataItem CurrentItem, List<ModbusType> SupportedTypes)
        {
            // Clearing first lets the same dialog be filled again for another control without
            // keeping the previous nodes.
            treeView.Nodes.Clear();
            foreach (DataGroup group in DataManagerHandle.DataGroupList)
            {
                TreeNode groupNode = new TreeNode(group.Name);
                foreach (DataItem item in group.DataCollection)
                {
                    // Items whose Modbus type is not in SupportedTypes are left out, so an empty
                    // SupportedTypes list leaves the tree empty.
                    if (!SupportedTypes.Contains(item.Type)) continue;
                    TreeNode itemNode = new TreeNode(item.Name) { Tag = item };
                    groupNode.Nodes.Add(itemNode);
                    if (item == CurrentItem) treeView.SelectedNode = itemNode;
                }
                // A group with no supported items is dropped, so only groups holding something to
                // pick are shown.
                if (groupNode.Nodes.Count > 0) treeView.Nodes.Add(groupNode);
            }
            treeView.ExpandAll();
        }

        /// <summary>The chosen item, or null when a group or nothing is selected.</summary>
        public DataItem GetSelectedItem()
        {
            // Group nodes carry no Tag, so selecting a group makes the as-cast give null.
            return (treeView.SelectedNode == null) ? null : treeView.SelectedNode.Tag as DataItem;
        }
    }
}
