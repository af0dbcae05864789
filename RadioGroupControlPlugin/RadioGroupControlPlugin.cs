/*
 * Builds radio-group controls for a form, either from an XML control description or as a blank
 * control with a given name. Both paths construct the control and register it with the control
 * manager before setting its properties. The XML path also collects the enum entries into a
 * value-to-text map and hands that to the control.
 */
using System;
using System.Collections.Generic;
using MiveNix;
using CCUtils;
using System.Windows.Forms;
using DataController;
using DebugControls;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Xml.Linq;

namespace RadioGroupControlPlugin
{
	public class RadioGroupControlPlugin : PluginInterface.iControlPlugin, ConfiguratorPluginInterface.iConfiguratorPlugin
	{
		private readonly string name = "RadioGroupControl";
		private readonly string version = "0.1";
		private readonly string history = "";

		public string GetPluginName() { return name; }
		public string GetPluginVersion() { return version; }
		public string GetPluginHistory() { return history; }

		/// <summary>
		/// Reads the name, text, location and comment from the element. Returns nothing, so the
		/// caller reaches the control only through the control manager's registration.
		/// </summary>
		public void CreateControl(Form WindowHandle, ControlManager ControlManagerHandle, XElement ControlElement, DataManager DataManagerHandle, PropertyGrid PropertyGridHandle)
		{
			RadioGroupControl ccWestGroup = new RadioGroupControl(DataManagerHandle, PropertyGridHandle, ControlManagerHandle);
			ControlManagerHandle.RegisterControl(ccWestGroup);

			ccWestGroup.Name = ControlElement.GetElementString("Name", false);
			ccWestGroup.Text = ControlElement.GetElementString("Text", false);
			ccWestGroup.Location = ControlElement.GetElementLocation();
			ccWestGroup.Comment = ControlElement.GetElementString("Comment", true);

			// Keyed by each Enum's integer value. An element with no EnumList still passes an
			// empty map.
			Dictionary<int, string> enumValues = new Dictionary<int, string>();

			var enumElements = ControlElement.Elements("EnumList").Elements("Enum");         // Get all the <Enum> elements of every <EnumList>
			foreach (var enumElement in enumElements)
			{
				try
				{
					// A repeated value makes Add throw. The first text is kept, the duplicate is
					// logged, and the loop continues; for example, entries 1/"A" and 1/"B" leave
					// only 1→"A".
					enumValues.Add(enumElement.GetAttributeInt("value", false), enumElement.GetAttributeString("Text", false));
				}
				catch (ArgumentException ex)
				{
					DevMessageWindow.AddDevMessage(String.Format("DB004: Enum Value not unique in \"{0}\". {1} - {2} :: {3}", ControlElement.Name, enumElement.GetAttributeInt("value", false), enumElement.GetAttributeString("Text", false), ex.ToString()));
				}
			}
			ccWestGroup.SetEnumList(enumValues, 0);
		}

		/// <summary>
		/// Returns the registered control with placeholder text and no enum list set.
		/// </summary>
		public MiveNix.CCBaseControl CreateControl(Form WindowHandle, ControlManager ControlManagerHandle, string ControlName, DataManager DataManagerHandle, PropertyGrid PropertyGridHandle)
		{
			RadioGroupControl ccWestGroup = new RadioGroupControl(DataManagerHandle, PropertyGridHandle, ControlManagerHandle);
			ControlManagerHandle.RegisterControl(ccWestGroup);
			ccWestGroup.Name = ControlName;
			ccWestGroup.Text = "Description Here";
			return ccWestGroup;
		}
	}
}
