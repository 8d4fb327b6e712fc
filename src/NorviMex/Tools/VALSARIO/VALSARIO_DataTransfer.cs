namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// The toolkit's data (controllers, control schemes, intentions) as a whole. Nothing reads it:
    /// InteractableConfigData names it in an alias.
    /// </summary>
    public static class VALSARIO_DataTransfer
    {
    }
}
