using FabricationAddin.Exceptions;
using System;
using System.Reflection;
using System.Runtime.Remoting;

namespace FabricationAddin
{
    /// <summary>
    /// Class that defines an AddinApplication
    /// </summary>
    public class AddinApplication : MarshalByRefObject,IDisposable
    {
        /// <summary>
        /// Full class name of the AddIn as given by its registration data
        /// </summary>
        private string mFullClassName;
        /// <summary>
        /// Registration AssemblyLocation attribute - Path to Assembly for AddIn
        /// </summary>
        private string mAssemblyPath;
        /// <summary>
        /// Loaded Assemby
        /// </summary>
        private Assembly mAssembly;
        /// <summary>
        /// /// AddIn Type whose FullClassName is defined by the Registration Data
        /// </summary>
        private Type mType;
        /// <summary>
        /// Instantiated Addin Object
        /// </summary>
        private object mObj;
        /// <summary>
        /// Method Info for the Add-In's implementation of the IExternalApplication Execute method
        /// </summary>
        private MethodInfo mInfoExecute;
        /// <summary>
        /// Method Info for the Add-In's implementation of the IExternalApplication Terminate method
        /// </summary>
        private MethodInfo mInfoTerminate;

        /// <summary>
        /// Default Constructor for AddInApplication
        /// </summary>
        /// <param name="assemblyPath">Path to AddIn Assembly (.dll)</param>
        /// <param name="fullClassname">Fullly Qualified Class Name of Class implementing the IExternalApplication Interface</param>
        public AddinApplication(string assemblyPath, string fullClassname)
        {
            mAssemblyPath = assemblyPath;
            mFullClassName = fullClassname;
        }
        
        /// <summary>
        /// Inspects the Assembly located at the assembly path to determine whether 
        /// the class given by the full class name implements the IExternalApplication Interface.
        /// </summary>
        /// <param name="returnException">OUTPUT: Exception that helps explain why the Inspect Assembly might have failed.</param>
        /// <returns>true if the Assembly implements the IExternalApplication interface. 
        /// Method is unsucccesful otherwise</returns>
        public bool InspectAssembly(ref Exception returnException)
        {
            // When the path or class name is null or empty, this returns false and leaves
            // returnException untouched.
            bool retVal = false;
            if(! string.IsNullOrEmpty(mAssemblyPath) && ! string.IsNullOrEmpty(mFullClassName))
            {
                try
                {
                    mAssembly = Assembly.LoadFrom(mAssemblyPath);
                    // GetType returns null for an unknown class; the next line then throws
                    // NullReferenceException, which the catch below reports through
                    // returnException.
                    mType = mAssembly.GetType(mFullClassName);
                    // Matched by name only, ignoring case and namespace, so any interface named
                    // IExternalApplication passes; Execute and Terminate are then also looked up
                    // by name.
                    Type interfaceType = mType.GetInterface("IExternalApplication", true);
                    if (interfaceType != null)
                    {
                        mObj = Activator.CreateInstance(mType);
                        // Null if there is no public Execute, in which case Execute() later fails
                        // and returns false; overloads throw AmbiguousMatchException here.
                        mInfoExecute = mType.GetMethod("Execute");
                        mInfoTerminate = mType.GetMethod("Terminate");
                        retVal = true;
                    }
                    else
                    {
                        returnException = new FabricationAPIBadFormatException("Addin must implement IExternalApplication Interface");
                    }
                }
                catch(Exception ie)
                {
                    returnException = ie;
                }
                
            }
            GC.KeepAlive(this);
            return retVal;
        }

        /// <summary>
        /// Executes the AddIn's implementation of the IExternalApplication Execute method
        /// </summary>
        /// <param name="returnException">OUTPUT: return exception that might explain Unsuccesful execution of the AddIn</param>
        /// <returns>true if the AddIn's Execute method was invoked without throwing an exception. 
        /// Method returns false otherwise</returns>
        public bool Execute(ref Exception returnException)
        {
            bool success = false;
            try
            {
                // Invoked with no arguments, so only a parameterless Execute works. Exceptions
                // from the add-in arrive wrapped in TargetInvocationException, with the real error
                // in InnerException.
                mInfoExecute.Invoke(mObj, null);
                success = true;
            }
            catch(System.Reflection.TargetInvocationException ti)
            {
                returnException = ti;
            }
            catch(Exception e)
            {
                returnException = e;
            }
            GC.KeepAlive(this);
            return success;
        }

        /// <summary>
        /// Executes the Add-In's implementation of the IExternalApplication Terminate method
        /// </summary>
        /// <returns>true if the Add-in implements a Terminate method and it was invoked. 
        /// Method returns false otherwise</returns>
        public bool Terminate()
        {
            bool success = false;
            if(mInfoTerminate != null)
            {
                // Not wrapped in try, so an exception from the add-in's Terminate reaches the
                // caller as a TargetInvocationException.
                mInfoTerminate.Invoke(mObj, null);
                success = true;
            }
            GC.KeepAlive(this);
            return success;
        }

        /// <summary>
        /// A null lease gives the object an unlimited lifetime, so a remote proxy never expires
        /// until Disconnect runs.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
        #region IDispose Resources

        private void Dispose_Impl()
        {
            GC.SuppressFinalize(this);
            Disconnect();
        }

        private void Disconnect()
        {
            // After this, calls through existing remoting proxies to this object fail.
            RemotingServices.Disconnect(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            // Only the explicit Dispose path disconnects; with disposing false nothing is
            // released.
            if(disposing)
            {
                Dispose_Impl();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
        #endregion
    }
}
