using System;
using ConfiguratorPluginInterface;
using System.Xml;
using System.Xml.Linq;
using System.Drawing;

namespace DeviceInterface
{
    /// <summary>
    /// A device plugin describes one device type: its brands, its XML data and GUI layouts, a Lua
    /// script and image resources.
    /// </summary>
    public interface iDevicePlugin : iConfiguratorPlugin
    {
        /// <summary>
        /// Return a list containing all of the brand ID's supported by this device type
        /// </summary>
        /// <returns></returns>
        String[] getSupportedBrands();

		/// <summary>
		/// filename to read data from
		/// </summary>
		/// <returns></returns>
		String Filename { get; set; }

        /// <summary>
        /// return a short description of what the device is and does.
        /// </summary>
        /// <returns></returns>
        String GetPluginDescription();

		/// <summary>
		/// Call to retrieve data describing the parameters to read from the constructed file.
		/// </summary>
		/// <---> - the XML root element of the XML file that contains the data on the parameters to read. </--->
        XDocument getXML_Data_ToRead();

		/// <summary>
		/// used to retrieve the XML for reading all the GUI parameters 
		/// </summary>
		/// <--> - the XML root elment of the XML file. </-->
        XDocument getXML_GUI_ToRead();

		/// <summary>
		/// used to retrieve the XML for writing all the parameters 
		/// </summary>
		/// <--> - the XML root elment of the XML file. </-->
        XmlWriter getXML_Data_ToWrite();

		/// <summary>
		/// used to retrieve the XML for writing all the parameters 
		/// </summary>
		/// <--> - the XML root elment of the XML file. </-->
        XmlWriter getXML_GUI_ToWrite();

		/// <summary>
		/// used to retrieve the LUA script 
		/// </summary>
		String getLUA_ToRead();

		/// <summary>
		/// returns a bitmap containing the resource requested, the resource must be a namespace child of this assembly's namespace
		/// </summary>
		/// <param name="ResourceName"></param>
		/// <returns></returns>
        Bitmap getResourceImage(String ResourceName);
    }
}
