namespace FabricationResources.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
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
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FabricationResources.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static System.Drawing.Icon AddressBook {
            get {
                object obj = ResourceManager.GetObject("AddressBook", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon AutomaticNesting {
            get {
                object obj = ResourceManager.GetObject("AutomaticNesting", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon CloseJob {
            get {
                object obj = ResourceManager.GetObject("CloseJob", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon Database {
            get {
                object obj = ResourceManager.GetObject("Database", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon EstimatingSummary {
            get {
                object obj = ResourceManager.GetObject("EstimatingSummary", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon FrameLayouts {
            get {
                object obj = ResourceManager.GetObject("FrameLayouts", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon InstalledMachines {
            get {
                object obj = ResourceManager.GetObject("InstalledMachines", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ItemFolders {
            get {
                object obj = ResourceManager.GetObject("ItemFolders", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon JobBrowser {
            get {
                object obj = ResourceManager.GetObject("JobBrowser", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon JobContents {
            get {
                object obj = ResourceManager.GetObject("JobContents", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon JobInformation {
            get {
                object obj = ResourceManager.GetObject("JobInformation", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon ManualNest {
            get {
                object obj = ResourceManager.GetObject("ManualNest", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon NewJob {
            get {
                object obj = ResourceManager.GetObject("NewJob", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon OpenJob {
            get {
                object obj = ResourceManager.GetObject("OpenJob", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon QuickTakeoff {
            get {
                object obj = ResourceManager.GetObject("QuickTakeoff", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string ribbon {
            get {
                return ResourceManager.GetString("ribbon", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon SaveJob {
            get {
                object obj = ResourceManager.GetObject("SaveJob", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon SetupProcesses {
            get {
                object obj = ResourceManager.GetObject("SetupProcesses", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon SheetManagement {
            get {
                object obj = ResourceManager.GetObject("SheetManagement", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string tooltips {
            get {
                return ResourceManager.GetString("tooltips", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon UseNumPad {
            get {
                object obj = ResourceManager.GetObject("UseNumPad", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon WriteNC {
            get {
                object obj = ResourceManager.GetObject("WriteNC", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
    }
}
