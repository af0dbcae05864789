/*
 * Builds a section from a page control by giving the page's name and text to a new header. It then
 * hooks every CCBaseControl inside the page, at any depth, to RefreshSection, so each of them can
 * make the header recheck the whole page.
 */
using System.Windows.Forms;
using DataController;

namespace MiveNix
{
    /// <summary>
    /// One page of a section list together with its header. Every control on the page refreshes
    /// the header, which is marked invalid while any linked item on the page is invalid.
    /// </summary>
    public class Section
    {
        public string Name { get; set; }
        public SectionHeader Header;
        public CCBaseControl Page;

        public Section(CCBaseControl PageControl, DataManager DataManagerHandle, PropertyGrid PropertyGridHandle, ControlManager ControlManagerHandle)
        {
            Page = PageControl;
            Name = PageControl.Name;
            // The header must exist before the wiring and the first RefreshSection below, since
            // RefreshSection writes to it.
            Header = new SectionHeader(DataManagerHandle, PropertyGridHandle, ControlManagerHandle, this);
            Header.Text = PageControl.Text;
            SetRefreshFunction(PageControl);
            RefreshSection();
        }

        private void SetRefreshFunction(Control Parent)
        {
            foreach (Control child in Parent.Controls)
            {
                CCBaseControl control = child as CCBaseControl;
                if (control != null) control.SetSectionHeaderRefreshFunction(RefreshSection);
                // Recursing covers controls nested inside containers. Controls added to the page
                // after construction are never wired.
                SetRefreshFunction(child);
            }
        }

        public void RefreshSection()
        {
            Header.SetSectionInvalid(AnyLinkedItemInvalid(Page));
        }

        private static bool AnyLinkedItemInvalid(Control Parent)
        {
            foreach (Control child in Parent.Controls)
            {
                CCBaseControl control = child as CCBaseControl;
                // Controls without linked data are skipped. The search stops at the first invalid
                // item found.
                if (control != null && control.LinkedDataExists() && !control.LinkedDataItem.isDataValid()) return true;
                if (AnyLinkedItemInvalid(child)) return true;
            }
            return false;
        }
    }
}
