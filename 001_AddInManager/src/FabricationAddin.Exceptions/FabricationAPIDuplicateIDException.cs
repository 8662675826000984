using System;

namespace FabricationAddin.Exceptions
{
    /// <summary>
    /// Serializable, together with the protected serialization constructor, lets this exception
    /// cross from an addin AppDomain back to the caller by value.
    /// </summary>
    [Serializable]
    public class FabricationAPIDuplicateIDException : Exception
    {
        public FabricationAPIDuplicateIDException() : base() { }

        public FabricationAPIDuplicateIDException(string message) : base(message) { }

        public FabricationAPIDuplicateIDException(string message, Exception inner) : base(message, inner) { }

        // A constructor is needed for serialization when an
        // exception propagates from a remoting server to the client. 
        protected FabricationAPIDuplicateIDException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
