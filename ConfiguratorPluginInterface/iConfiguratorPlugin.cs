using System;

namespace ConfiguratorPluginInterface
{
    // the interface every plugin must conform to
    public interface iConfiguratorPlugin
    {
        /// <summary>
        /// return the name of the plugin
        /// </summary>
        String GetPluginName();

        /// <summary>
        /// return the version of the plugin
        /// </summary>
        String GetPluginVersion();

        /// <summary>
        /// return the change history of the plugin
        /// </summary>
        String GetPluginHistory();
    }
}
