namespace FabricationAddin
{
    /// <summary>
    /// Interface that the class named by an add-in registration must implement
    /// </summary>
    public interface IExternalApplication
    {
        /// <summary>
        /// Runs the add-in when the host executes it
        /// </summary>
        void Execute();
        /// <summary>
        /// Ends the add-in when the host terminates it
        /// </summary>
        void Terminate();
    }
}
