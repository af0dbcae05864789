using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CCUtils
{
    public static class GetControlTypes
    {

        /// <summary>
        /// This function receives a StartControl, ControlType as the type to match, and List<Control> reference
        /// It recursively goes through the StartControl controls collection and extracts the matching controls of 
        /// ControlType and places them in the ControlList. This function does not clear the list in the beginning
        /// as the function has the ability to be called more than once to add more items to the list.
        /// </summary>
        public static void GetControlListType(Control StartControl, Type ControlType, ref List<Control> ControlList)
        {
            foreach (Control ctlTemp in StartControl.Controls)
            {
                // Matches the exact runtime type only; subclasses of ControlType are not
                // collected.
                if (ctlTemp.GetType() == ControlType) ControlList.Add(ctlTemp);
                // Recursion reaches nested containers, and matching controls inside them are still
                // added after their parent.
                if (ctlTemp.Controls.Count > 0) GetControlListType(ctlTemp, ControlType, ref ControlList);
            }
        }
    }
}
