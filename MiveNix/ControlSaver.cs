/*
 * Writes the current GUI layout into the XML writer supplied by the device plugin as
 * Controls/MainWindow, then closes that writer. The window first writes its own WindowStyle
 * element, and after it each registered control appends its settings in registration order.
 */
using System.Windows.Forms;
using System.Xml;
using MiveNix;
using Interfaces;
using DeviceInterface;


namespace MiveNix
{
    public class ControlSaver
    {
        public void SaveControls(CCWindow WindowHandle, iDevicePlugin DeviceToSave, MiveNix.ControlManager ControlManagerHandle)
        {
            XmlWriter XmlWriter = DeviceToSave.getXML_GUI_ToWrite();

            XmlWriter.WriteStartDocument();

            XmlWriter.WriteStartElement("Controls");
            XmlWriter.WriteStartElement("MainWindow");
            XmlWriter.WriteStartElement("WindowStyle");
            WindowHandle.SaveWindow(XmlWriter);

            XmlWriter.WriteEndElement(); // window style
            // Controls are written inside MainWindow but after WindowStyle has been closed.
            ControlManagerHandle.WriteAllControlsXML(XmlWriter);

            XmlWriter.WriteEndElement(); // main window

            XmlWriter.WriteEndElement(); // controls

            XmlWriter.WriteEndDocument();
            XmlWriter.Close();          
        }
    }
}
