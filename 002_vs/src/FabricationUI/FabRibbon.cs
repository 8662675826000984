namespace FabricationUI
{
    /// <summary>
    /// The ribbon of the ESTmep frame, held by the module through a ribbon handle
    /// </summary>
    public class FabRibbon
    {
    }
}
