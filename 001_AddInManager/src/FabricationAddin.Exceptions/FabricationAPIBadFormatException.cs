using System;

namespace FabricationAddin.Exceptions
{
    /// <summary>
    /// Serializable, together with the protected serialization constructor, lets instances be
    /// marshaled by value across AppDomain boundaries such as the addin domains.
    /// </summary>
    [Serializable]
    public class FabricationAPIBadFormatException : Exception
    {
        public FabricationAPIBadFormatException() : base() { }

        public FabricationAPIBadFormatException(string message) : base(message) { }

        public FabricationAPIBadFormatException(string message, Exception inner) : base(message, inner) { }

        // A constructor is needed for serialization when an
        // exception propagates from a remoting server to the client. 
        protected FabricationAPIBadFormatException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
