/*
 * Loads every .dll in a folder and creates an instance of each exported type that implements the
 * interface named by InterfaceType. Each instance is keyed by the name it reports through
 * iConfiguratorPlugin. The caller gets the resulting name-to-instance map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ConfiguratorPluginInterface;


namespace MiveNix
{
    public class PluginLoader
    {
        public Dictionary<string, object> LoadPlugins(string folder, string InterfaceType)
        {
            // put everything in a dictionary as a <string, object> pair
            Dictionary<string, object> dllDict = new Dictionary<string, object>();

            // load the dll
            string[] pluginAssemblies = Directory.GetFiles(folder, "*.dll");
            foreach (string dll in pluginAssemblies)
            {
                Assembly pluginassembly = System.Reflection.Assembly.LoadFile(dll);
                Type[] exportedObjects = pluginassembly.GetExportedTypes();
                foreach (Type objectType in exportedObjects)
                {
                    // Matches the interface by its name string, not by a Type object.
                    if (objectType.GetInterface(InterfaceType) != null)
                    {
                        // Needs a public parameterless constructor on the matched type.
                        object theObjectInstance = Activator.CreateInstance(objectType);
                        string name = ((iConfiguratorPlugin)theObjectInstance).GetPluginName();
                        try
                        {
                            // On a duplicate name the first instance loaded stays in the
                            // dictionary. Each later one is only reported on the console and then
                            // dropped.
                            dllDict.Add(name, theObjectInstance);
                        }
                        catch (ArgumentException)
                        {
                            System.Console.WriteLine("Two or more Dll's have the same plugin name: " + name);

                        }
                    }
                }
            }
            return dllDict;
        }
    }
}
