using System.Windows.Forms;
using System;
using ModbusHelper;

namespace West.ZenneTia.FlashProgrammer
{
    public class AccessFunctions
    {
        /// <summary>
        /// Show the basic application form
        /// </summary>
        /// <param name="comPort">Com Port Name</param>
        /// <param name="address">Slave Address</param>
        /// <param name="serialSettings">Serial Settings</param>
        [CLSCompliantAttribute(false)]
        public void showBasicApplication(string comPort, int address, SerialSettings serialSettings)
        {
            // An empty port name opens the form with its own defaults, and then address and
            // serialSettings are ignored; a null port does not match here and goes to the other
            // branch.
            if (comPort == "")
            {
                Form f = new BasicForm();
                f.Show();
            }
            else
            {
                Form f = new BasicForm(comPort, address, serialSettings);
                f.Show();
            }

        }

        /// <summary>
        /// Show the advance application form
        /// </summary>
        public void showAdvanceApplication()
        {
            Form f = new AdvancedForm();
            // Show is modeless, so each call opens another independent form and returns at once.
            f.Show();
        }
    }
}
