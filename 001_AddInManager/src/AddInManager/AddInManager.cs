using System;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;
using FabricationAddin.Exceptions;

namespace FabricationAddin
{
    /// <summary>
    /// This class is responsible for handling all the addins functionality.
    /// </summary>
    public class AddInManager
    {
        /// <summary>
        /// Filled only by Load, so the other members need Load to have run first; Enumerate,
        /// EnumerateAssembly, Execute and the index methods dereference it without a null check.
        /// </summary>
        private static List<AddIn> mAddinFiles; // AppDomains to host the addin assemblies
        private static Boolean mAddinsLoaded;


        /// <summary>
        /// Retrieve all the names of the currently loaded endin files
        /// </summary>
        /// <returns>A List of all the currently loaded addin names</returns>
        public static List<String> Enumerate()
        {
            List<String> enumerateList = null;

            // An empty collection yields null rather than an empty list, so callers must check for
            // null.
            if (mAddinFiles.Count > 0)
            {
                enumerateList = new List<string>();

                // enumerate the addin AppDomains
                foreach (AddIn addin in mAddinFiles)
                {
                    enumerateList.Add(addin.Name);
                }
            }

            return enumerateList;
        }


        /// <summary>
        /// Retrieve all the addin file names
        /// </summary>
        /// <returns>A List of the addin file names</returns>
        public static List<String> EnumerateAssembly()
        {
            List<String> enumerateList = null;

            // As in Enumerate, no loaded addins gives null, not an empty list.
            if (mAddinFiles.Count > 0)
            {
                enumerateList = new List<string>();

                // enumerate the addin AppDomains
                foreach (AddIn addin in mAddinFiles)
                {
                    enumerateList.Add(addin.AssemblyFile);
                }
            }

            return enumerateList;
        }


        /// <summary>
        /// Called to load all the addins found in the Windows ProgramData (all users)
        /// and in the Windows AppData (current user) folders
        /// </summary>
        /// <param name="loadExceptions">A Dictionary of addins and associated exceptions if addins fail during load.</param>
        /// <returns>True if at least one addin is loaded; otherwise false.</returns>
        public static Boolean Load(ref Dictionary<AddIn, Exception> loadExceptions)
        {
            String addinFileNameMask;
            String localAppDataAddinFolderName;
            String appDataAddinFolderName;
            // Version segment of the addin folder path; the same relative path is searched under
            // both the per-user and the all-users roots.
            String fabApp = "2025";
            DirectoryInfo appDataAddinFolderInfo = null;
            DirectoryInfo localAppDataAddinFolderInfo = null;
            FileInfo[] appDataAddinFiles = null;
            FileInfo[] localAppDataAddinFiles = null;
            FileInfo appDataAddinFile = null;
            FileInfo localAppDataAddinFile = null;
            List<String> addinFilepaths = null;
            AddIn addinInfo = null;
            Exception exception = null;

            // Start fresh
            mAddinsLoaded = false;

            // All Addins must have the 'addin' file type.
            addinFileNameMask = "*.addin";
            // Built once as a relative path and then rooted twice; the variable is reassigned
            // below to the all-users location.
            appDataAddinFolderName = System.IO.Path.Combine("Autodesk", "Fabrication", "Addins", fabApp);
            // Uses the roaming ApplicationData folder of the current user, despite the variable
            // name.
            localAppDataAddinFolderName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), appDataAddinFolderName);
            appDataAddinFolderName = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), appDataAddinFolderName);

            // First time through, make the collection of addins
            mAddinFiles = new List<AddIn>();

            // We need to determine where in the filesystem to find the addins 
            // (either in the current user's profile, or the entire computer, 
            // depending on whether it was installed for the current user, or for all users)
            addinFilepaths = new List<string>();

            // Enumerate all the addin files (with the .addin extension) 
            // in the current user's AppData\Autodesk\Fabrication\Addins folder
            localAppDataAddinFolderInfo = new DirectoryInfo(localAppDataAddinFolderName);
            if ((localAppDataAddinFolderInfo.Exists))
            {
                // enumerate all the add-in files in the current user's AppData folder.
                localAppDataAddinFiles = localAppDataAddinFolderInfo.GetFiles(addinFileNameMask);
                for (int i = 0; i < localAppDataAddinFiles.Length; i++)
                {
                    // For each addin, extract its .addin file path.
                    localAppDataAddinFile = localAppDataAddinFiles[i];
                    // At most 20 addin files are taken in total across both folders, and per-user
                    // files are gathered first, so they use up the quota before any all-users file
                    // is considered.
                    if (addinFilepaths.Count < 20)
                    {
                        addinFilepaths.Add(localAppDataAddinFile.FullName);
                    }
                }
            }
            // Enumerate all the addin files (with the .addin extension) 
            // in the All Users ProgramData\Autodesk\Fabrication\Addins folder

            appDataAddinFolderInfo = new DirectoryInfo(appDataAddinFolderName);
            if ((appDataAddinFolderInfo.Exists))
            {
                // enumerate all the add-in files in the All Users ProgramData folder.
                appDataAddinFiles = appDataAddinFolderInfo.GetFiles(addinFileNameMask);
                for (int i = 0; i < appDataAddinFiles.Length; i++)
                {
                    // For each addin, extract its .addin file path.
                    appDataAddinFile = appDataAddinFiles[i];
                    // Shares the same cap of 20 with the per-user loop above.
                    if (addinFilepaths.Count < 20)
                    {
                        addinFilepaths.Add(appDataAddinFile.FullName);
                    }
                }
            }

            // For each addin file, extract its information (name, class name, etc).
            for (int i = 0; i < addinFilepaths.Count; i++)
            {
                // Only XmlException is recorded here; I/O errors from opening a file propagate out
                // of Load.
                try
                {
                    addinInfo = ExtractAddinInfo(addinFilepaths[i]);
                }
                catch (XmlException ex)
                {
                    // A malformed addin file is recorded under its file name
                    addinInfo = null;
                    if (loadExceptions == null)
                    {
                        loadExceptions = new Dictionary<AddIn, Exception>();
                    }
                    // The key is a placeholder AddIn carrying only the file name, because no
                    // parsed info exists for a malformed file.
                    loadExceptions.Add(new AddIn { Name = System.IO.Path.GetFileName(addinFilepaths[i]) }, ex);
                }
                // A null result from ExtractAddinInfo (missing Assembly or FullClassName, or a
                // rejected Type attribute) is skipped without any entry in loadExceptions.
                if (addinInfo != null)
                {
                    exception = null;
                    // Now run the inspection functions in the addin assembly to determine if
                    // the implementation is correct
                    if (RunAddinHealthCheck(addinInfo, ref exception))
                    {
                        mAddinFiles.Add(addinInfo);
                    }
                    else
                    {
                        // The dictionary is created lazily, so it stays null when every addin
                        // loads.
                        if (loadExceptions == null)
                        {
                            loadExceptions = new Dictionary<AddIn, Exception>();
                        }
                        loadExceptions.Add(addinInfo, exception);
                    }
                }
            }
            if (mAddinFiles.Count > 0)
            {
                mAddinsLoaded = true;
            }
            return mAddinsLoaded;
        }


        /// <summary>
        /// This is the method that runs the addin macro.
        /// </summary>
        /// <param name="which">The index of the addin to run.</param>
        /// <param name="returnException">The exception reported by the addin, if any.</param>
        /// <returns>True if function is successful, False if an error occurs.</returns>
        public static Boolean Execute(int which, ref Exception returnException)
        {
            AddIn addin = null;

            // An out-of-range index returns false without setting returnException.
            if (which < 0 || which >= mAddinFiles.Count)
            {
                return false;
            }
            addin = mAddinFiles[which];

            return addin.AddinApplication.Execute(ref returnException);
        }


        /// <summary>
        /// This returns the reference to the specific addin object located in the 
        /// mAddinFiles list.
        /// </summary>
        /// <param name="which">The index of the addin the AddinManger should find.</param>
        /// <returns>The AddIn object that was requested.</returns>
        public static AddIn FindAddinFile(int which)
        {
            // Returns null for an out-of-range index instead of throwing.
            if (which >= 0 && which < mAddinFiles.Count)
            {
                return mAddinFiles[which];
            }
            return null;
        }


        /// <summary>
        /// This manually unloads a single AddIn object based on the index in
        /// mAddinFiles.
        /// </summary>
        /// <param name="which">The integer value of the AddIn to unload.</param>
        public static void UnloadAddin(int which)
        {
            AddIn addin = null;

            // No bounds check: a bad index throws. The entry stays in mAddinFiles after its
            // AppDomain is unloaded; RemoveAddin also drops it from the list.
            addin = mAddinFiles[which];
            if (addin.AddinAppDomain != null)
            {
                AppDomain.Unload(addin.AddinAppDomain);
            }
        }


        /// <summary>
        /// This manually unloads all the AddIn objects loaded in the AddInManager.
        /// </summary>
        public static void UnloadAllAddins()
        {
            AddinApplication addinApplication = null;

            if (mAddinFiles != null)
            {
                foreach (AddIn addin in mAddinFiles)
                {
                    addinApplication = addin.AddinApplication;
                    if (addinApplication != null)
                    {
                        // Disposed before its AppDomain is unloaded, because calls through the
                        // proxy fail once the domain is gone.
                        addinApplication.Dispose();
                    }
                    AppDomain.Unload(addin.AddinAppDomain);
                }
            }
        }

        public static void Terminate(int which)
        {
            AddIn addinFile = null;

            // No bounds check: a bad index throws.
            addinFile = mAddinFiles[which];
            addinFile.AddinApplication.Terminate();
        }

        /// <summary>
        /// A public read-only property to expose the mAddinsLoaded variable.
        /// </summary>
        public static Boolean AddinsLoaded
        {
            get
            {
                return mAddinsLoaded;
            }
        }

        //Find the addin with the index and the remove it from the addin file list
        public static void RemoveAddin(int which)
        {
            AddIn addin = null;


            if (which < 0 || which >= mAddinFiles.Count)
            {
                return;
            }

            // Removing shifts later entries down, e.g. removing index 1 of three addins makes the
            // former index 2 become index 1.
            addin = mAddinFiles[which];
            if (addin != null)
            {
                AppDomain.Unload(addin.AddinAppDomain);
                mAddinFiles.RemoveAt(which); // remove the addin from the list
            }
        }

        /// <summary>
        /// /Returns the number of addins loaded into the collection
        /// </summary>
        /// <returns>The number of addins in the collection</returns>
        public static int AddinCount()
        {
            return (mAddinFiles != null) ? mAddinFiles.Count : 0;
        }

        /// <summary>
        /// Private static method unique to the AddInManager that is used to verify the
        /// addin assembly exists, has a unique id and has a valid structure.
        /// </summary>
        /// <param name="addin">An AddIn object with information about the addin to inspect.</param>
        /// <returns>True if inspection and assembly was successful.</returns>
        private static Boolean RunAddinHealthCheck(AddIn addin, ref Exception returnException)
        {
            Boolean result = false;

            try
            {
                // The checks short-circuit in this order, so an AppDomain is only created for an
                // addin whose assembly exists and whose id is not yet taken.
                if (CheckAddinAssemblyExists(addin, ref returnException) &&
                   CheckAddinId(addin, ref returnException) &&
                   CheckAddinAssemblyStructure(addin, ref returnException))
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown by a check is reported through returnException and counts
                // as a failed check.
                returnException = ex;
            }
            return result;
        }

        /// <summary>
        /// Check that the AddinId is a unique value in list of existing addins. If
        /// it already exists, then it fails to added.
        /// </summary>
        /// <param name="addin">The AddIn object to check.</param>
        /// <param name="returnException">The exception to return.</param>
        /// <returns>True if unique; otherwise false.</returns>
        private static Boolean CheckAddinId(AddIn addin, ref Exception returnException)
        {
            Boolean result = true;

            // Compared only against addins already accepted, so the first file with a given id
            // wins; per-user files are processed before all-users files and take precedence.
            foreach (AddIn compare in mAddinFiles)
            {
                if (compare.AddinId == addin.AddinId)
                {
                    result = false;
                    returnException = new FabricationAPIDuplicateIDException("AddinID must be Unique");
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Check that the addin assembly file exists in the filesystem.
        /// </summary>
        /// <param name="addin">The AddIn object to check.</param>
        /// <param name="returnException">The exception to return.</param>
        /// <returns>True if exists; otherwise false.</returns>
        private static Boolean CheckAddinAssemblyExists(AddIn addin, ref Exception returnException)
        {
            Boolean result = false;

            if (File.Exists(addin.AssemblyFile) == true)
            {
                result = true;
            }
            else
            {
                returnException = new FileNotFoundException("Addin assembly file not found");
            }

            return result;
        }

        /// <summary>
        /// This helper method takes the full path of an addin file and extracts
        /// relevant information then returns an AddIn object.
        /// </summary>
        /// <param name="addinFilePath">Full path to addin file.</param>
        /// <returns>An AddIn object containg addin info or null if failed.</returns>
        private static AddIn ExtractAddinInfo(String addinFilePath)
        {
            XmlReader reader = null;
            AddIn result = null;
            String name;
            String dll;
            String fullClassName;
            String addinId;
            String vendorId;
            String vendorDescription;
            XmlReaderSettings settings = null;

            // Read an xml-format addin file
            name = string.Empty;
            dll = string.Empty;
            fullClassName = string.Empty;
            addinId = string.Empty;
            vendorId = string.Empty;
            vendorDescription = string.Empty;
            settings = new XmlReaderSettings();
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;

            // Create an XmlReader
            reader = XmlReader.Create(@addinFilePath);
            bool assemblyNameRead = false;
            bool assemblyClassRead = false;
            Boolean foundAddin = false;
            //Loop through the Addin File and read its information.
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    // First element value is the product tag 
                    case XmlNodeType.Element:
                        // Checked before the element name on every element; a match stops reading
                        // and makes the method return null.
                        if (string.Compare(reader.GetAttribute("Type"), "InternalApplication", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            foundAddin = true;
                        }
                        else if (string.Compare(reader.Name, "Name", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // ReadString takes the element's text content; a repeated element
                            // overwrites the earlier value.
                            name = reader.ReadString();
                        }
                        //string containing full file path of addin assembly
                        else if (string.Compare(reader.Name, "Assembly", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            dll = reader.ReadString();
                            assemblyNameRead = true;
                        }
                        // The fully-namespace qualified class name of the AddInMan subclass
                        else if (string.Compare(reader.Name, "FullClassName", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            fullClassName = reader.ReadString();
                            assemblyClassRead = true;
                        }
                        else if (string.Compare(reader.Name, "AddInId", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            addinId = reader.ReadString();
                        }
                        else if (string.Compare(reader.Name, "VendorId", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            vendorId = reader.ReadString();
                        }
                        else if (string.Compare(reader.Name, "VendorDescription", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            vendorDescription = reader.ReadString();
                        }
                        break;
                }

                if (foundAddin)
                {
                    break;
                }
            }

            // Assembly and FullClassName are required; Name, AddInId, VendorId and
            // VendorDescription default to empty.
            if (assemblyNameRead == true && assemblyClassRead == true && foundAddin == false)
            {
                result = new AddIn
                {
                    Name = name,
                    AssemblyFile = (System.IO.Path.GetDirectoryName(@dll) == String.Empty) ? System.IO.Path.Combine(System.IO.Path.GetDirectoryName(addinFilePath), @dll) : @dll,
                    FullClassName = fullClassName,
                    AddinId = addinId,
                    VendorId = vendorId,
                    VendorDescription = vendorDescription
                };
            }

            return result;
        }

        /// <summary>
        /// Create the addin in its own AppDomain and let it inspect its assembly.
        /// On success the addin keeps the AppDomain; otherwise the AppDomain is unloaded.
        /// </summary>
        /// <param name="addin">The AddIn object to check.</param>
        /// <param name="returnException">The exception to return.</param>
        /// <returns>True if the assembly structure is valid; otherwise false.</returns>
        private static Boolean CheckAddinAssemblyStructure(AddIn addin, ref Exception returnException)
        {
            Boolean result = false;
            AppDomain addinDomain = null;
            AppDomainSetup domainSetup = null;
            AddinApplication addinApplication = null;
            Type addinApplicationType = null;
            Object[] constructorArgs = null;

            try
            {
                domainSetup = new AppDomainSetup();
                domainSetup.ApplicationName = addin.AddinId;
                // The domain is named after the addin id, one domain per addin.
                addinDomain = AppDomain.CreateDomain(addin.AddinId, AppDomain.CurrentDomain.Evidence, domainSetup);
                addinApplicationType = typeof(AddinApplication);
                constructorArgs = new Object[] { addin.AssemblyFile, addin.FullClassName };
                // Creates AddinApplication from the "AddinManager" assembly inside the new domain;
                // the constructor receives the addin's assembly path and class name.
                addinApplication = (AddinApplication)addinDomain.CreateInstanceAndUnwrap("AddinManager", addinApplicationType.FullName, true, BindingFlags.Default, null, constructorArgs, null, null);
                if (addinApplication != null && addinApplication.InspectAssembly(ref returnException))
                {
                    // On success the AddIn takes ownership of the domain and of the proxy into it.
                    addin.AddinApplication = addinApplication;
                    addin.AddinAppDomain = addinDomain;
                    result = true;
                }
            }
            catch (Exception ex)
            {
                returnException = ex;
            }
            finally
            {
                // Runs on both a failed inspection and an exception, so a rejected addin never
                // keeps its AppDomain.
                if (!result && addinDomain != null)
                {
                    AppDomain.Unload(addinDomain);
                }
            }

            return result;
        }
    }
}
