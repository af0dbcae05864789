namespace DIN_Rail_Over_Temperature_ControllerNS.Properties {
    /// <summary>
    /// Generated strongly-typed accessors. Regenerating the resource file replaces anything edited
    /// here.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Created lazily without a lock. Two threads may each build one, and the last
                // assignment is kept, which does no harm.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // Every lookup uses this base name. It must match the name of the embedded
                    // .resources stream, or the lookups fail.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DIN_Rail_Over_Temperature_ControllerNS.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        /// While this stays null, each lookup uses the thread's current UI culture.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string Chinese {
            get {
                return ResourceManager.GetString("Chinese", resourceCulture);
            }
        }

        internal static string DataDefinitions {
            get {
                // GetString returns null when the key is absent from every culture searched.
                return ResourceManager.GetString("DataDefinitions", resourceCulture);
            }
        }

        internal static string English {
            get {
                return ResourceManager.GetString("English", resourceCulture);
            }
        }

        internal static string German {
            get {
                return ResourceManager.GetString("German", resourceCulture);
            }
        }

        internal static string GuiLayout {
            get {
                return ResourceManager.GetString("GuiLayout", resourceCulture);
            }
        }

        internal static byte[] LuaScripts {
            get {
                // The cast throws InvalidCastException if the stored object is not a byte array. A
                // null result stays null.
                object obj = ResourceManager.GetObject("LuaScripts", resourceCulture);
                return ((byte[])(obj));
            }
        }

        internal static System.Drawing.Bitmap ProductImage {
            get {
                // The cast leaves null as null when the image is absent.
                object obj = ResourceManager.GetObject("ProductImage", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap WestLogo {
            get {
                object obj = ResourceManager.GetObject("WestLogo", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
