using DataController;

using System.Drawing;
using System.Windows.Forms;

namespace MiveNix
{
    /// <summary>
    /// Contains commonly used colours for controls.
    /// </summary>
    public static class ControlColours
    {
        /// <summary>
        /// Colour of the foreground for a standard control, when in sync with data.
        /// </summary>
        public static readonly Color StandardColour = Color.Black;

        /// <summary>
        /// Colour of the foreground for a control when waiting for updates to complete.
        /// </summary>
        public static readonly Color DirtyColour = Color.LimeGreen;

        /// <summary>
        /// Colour of the foreground for a control whose data is invalid.
        /// </summary>
        public static readonly Color InvalidColour = Color.Red;

    }
}
