using System;
using ConfiguratorPluginInterface;
using System.Windows.Forms;
using MiveNix;
using System.Xml.Linq;
using DataController;

namespace PluginInterface
{
    // the interface the Plugin must conform to
    public interface iControlPlugin : iConfiguratorPlugin
    {

        /// <summary>
        /// Create a new Control and add it to all the required collections of controls
        /// </summary>
        /// <param name="WindowHandle"></param>
        /// <param name="ControlManagerHandle"></param>
        /// <param name="ControlElement"></param>
        /// <param name="DataManagerHandle"></param>
        /// <param name="PropertyGridHandle"></param>
        void CreateControl(Form WindowHandle, ControlManager ControlManagerHandle, XElement ControlElement, DataManager DataManagerHandle, PropertyGrid PropertyGridHandle = null);

        /// <summary>
        /// just return a control of the type needed, used by the CopyParameterValues function, so as to not add a new control to the collection
        /// </summary>
        /// <param name="WindowHandle"></param>
        /// <param name="ControlManagerHandle"></param>
        /// <param name="ControlName"></param>
        /// <param name="DataManagerHandle"></param>
        /// <param name="PropertyGridHandle"></param>
        CCBaseControl CreateControl(Form WindowHandle, ControlManager ControlManagerHandle, String ControlName, DataManager DataManagerHandle, PropertyGrid PropertyGridHandle = null);
    }
}
