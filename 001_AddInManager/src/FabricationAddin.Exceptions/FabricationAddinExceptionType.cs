namespace FabricationAddin.Exceptions
{
    /// <summary>
    /// The stage at which an add-in exception occurred.
    /// </summary>
    public enum FabricationAddinExceptionType
    {
        /// <summary>
        /// Zero, so a default or unset value reads as Loading.
        /// </summary>
        Loading = 0,
        Execute = 1,
        Unknown = 2
    }
}
