/*
 * Builds a fixed-size GroupBox with a square button below it, adds both to the given parent
 * control, and places successive instances side by side. A static counter shared by every instance
 * picks the column for both controls and is then incremented, so the first instance gets column 0,
 * the next column 1, and so on. Click handlers subscribe straight to the button, and setting Text
 * captions both controls.
 */
using System;
using System.Windows.Forms;

namespace MiveNix
{
    public class CALVIRIXGroupBox
    {
        #region Private Variables
        private GroupBox groupBox;
        private Button slideButton;

        const int gbHeight = 425;
        const int gbWidth = 400;
        const int gbXLoc = 12;
        const int gbYLoc = 12;
        /// <summary>
        /// The column step is the box width plus a 13-pixel gap; for example, the third instance
        /// (counter 2) sits at x = 12 + 413 * 2 = 838.
        /// </summary>
        const int gbXDiff = gbWidth + 13;

        const int sbHeight = 50;
        const int sbWidth = 50;
        const int sbXLoc = 12;
        /// <summary>
        /// Puts the buttons 28 pixels below the boxes' bottom edge (12 + 425 = 437), so y = 465.
        /// </summary>
        const int sbYLoc = gbYLoc + gbHeight + 28;
        const int sbXDiff = sbWidth + 5;

        /// <summary>
        /// Never reset or decremented, so columns keep growing for the life of the process.
        /// </summary>
        private static int gbCounter = 0;
        #endregion
        #region Event Handlers
        public event EventHandler SlideClickEvent
        {
            add { slideButton.Click += value; }
            remove { slideButton.Click -= value; }
        } 
        #endregion
        #region Public Access
        public System.Windows.Forms.GroupBox GroupBox
        {
            get { return groupBox; }
        }
        #endregion
        #region Constructors
        public CALVIRIXGroupBox(System.Windows.Forms.Control WindowHandle)
        {
            groupBox = new System.Windows.Forms.GroupBox();
            groupBox.Height = gbHeight;
            groupBox.Width = gbWidth;
            groupBox.Location = new System.Drawing.Point(gbXLoc + (gbXDiff * gbCounter), gbYLoc);

            slideButton = new System.Windows.Forms.Button();
            slideButton.Height = sbHeight;
            slideButton.Width = sbWidth;
            slideButton.Location = new System.Drawing.Point(sbXLoc + (sbXDiff * gbCounter), sbYLoc);
            // The button that handlers of SlideClickEvent receive as sender carries its column
            // index here.
            slideButton.Tag = gbCounter;

            WindowHandle.Controls.Add(groupBox);
            WindowHandle.Controls.Add(slideButton);

            gbCounter++;
        }
        #endregion
        #region Getters and Setters
        public string Name
        {
            get
            {
                return groupBox.Name;
            }
            set
            {
                groupBox.Name = value;
            }
        }
        public String Text
        {
            get
            {
                return groupBox.Text;
            }
            set
            {
                groupBox.Text = value;
                slideButton.Text = value;
            }
        }
        public System.Drawing.Point Location
        {
            get
            {
                return groupBox.Location;
            }
            // Moves only the group box; the button keeps its original position.
            set
            {
                groupBox.Location = value;
            }
        }
        #endregion
    }
}
