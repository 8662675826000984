using System;

namespace FabricationAddin
{
    /// <summary>
    /// Add-ins Object to easily access the attributes of an add-in registration
    /// </summary>
    public class AddIn
    {
        /// <summary>
        /// AddIn Name as defined by the addin registration
        /// </summary>
        private string mName;
        /// <summary>
        /// Assembly Path as defined by the addin registration
        /// </summary>
        private string mAssemblyFile;
        /// <summary>
        /// Full CLass Name as defined by the addin registration
        /// </summary>
        private string mFullClassName;
        /// <summary>
        /// AddIn Guid Id as defined by the addin registration
        /// </summary>
        private string mAddInId;
        /// <summary>
        /// AddIn VendorID as defined by the addin registration
        /// </summary>
        private string mVendorId;
        /// <summary>
        /// Vendor Description as defined by the addin registration
        /// </summary>
        private string mVendorDescription;
        /// <summary>
        /// AppDomain current file is running on
        /// </summary>
        private AppDomain mAppDomain;
        /// <summary>
        /// Addin Manager created AddinApplication
        /// </summary>
        private AddinApplication mAddinApplication;

        /// <summary>
        /// Returns AddinName regardless of how the class is instantiated. 
        /// Used to recreate instances of this class
        /// </summary>
        public string Name
        {
            // The setters store values as given, with no check for null, empty or duplicate
            // entries across add-ins.
            get { return mName; }
            set { mName = value; }
        }
        /// <summary>
        /// Returns the AddinAssemblyFile Path on diskregardless of how the class is instantiated. 
        /// Used to recreate instances of this class
        /// </summary>
        public string AssemblyFile
        {
            // An empty path or class name makes AddinApplication.InspectAssembly return false
            // without loading anything, if passed to its constructor.
            get { return mAssemblyFile; }
            set { mAssemblyFile = value; }
        }
        /// <summary>
        /// Returns the FullClassName of the Addin CLass regardless of how the class is instantiated. 
        /// Used to recreate instances of this class
        /// </summary>
        public string FullClassName
        {
            get { return mFullClassName; }
            set { mFullClassName = value; }
        }
        /// <summary>
        /// Returns the Guid of the AddinId regardless of how the class is instantiated. 
        /// Used to recreate instances of this class
        /// </summary>
        public string AddinId
        {
            // Kept as a plain string, so a malformed Guid is stored here without error.
            get { return mAddInId; }
            set { mAddInId = value; }
        }
        /// <summary>
        /// Returns the VendorId in the AddinRegistration regardless of how the class is instantiated. 
        /// Used to recreate instances of this class
        /// </summary>
        public string VendorId
        {
            get { return mVendorId; }
            set { mVendorId = value; }
        }
        /// <summary>
        /// Returns the Vendor Description in the AddinRegistration regardless of how the class is instantiated. 
        /// Used to recreate instances of this class
        /// </summary>
        public string VendorDescription
        {
            get { return mVendorDescription; }
            set { mVendorDescription = value; }
        }
        /// <summary>
        /// Returns the AppDomain on which this class is running on  regardless of how the class is instantiated. 
        /// Used to recreate instances of this class
        /// </summary>
        public AppDomain AddinAppDomain
        {
            // Holding this reference does not unload the domain; unloading stays with whoever owns
            // it.
            get { return mAppDomain; }
            set { mAppDomain = value; }
        }
        /// <summary>
        /// Returns the AddinApplication created by the AddinManager to manage the Add-ins external interface and 
        /// execution regardless of how the class is instantiated. Used to recreate instances of this class
        /// </summary>
        public AddinApplication AddinApplication
        {
            // AddinApplication derives from MarshalByRefObject, so when it lives in another
            // AppDomain this holds a remoting proxy and each call crosses into that domain.
            get { return mAddinApplication; }
            set { mAddinApplication = value; }
        }

    }
}
