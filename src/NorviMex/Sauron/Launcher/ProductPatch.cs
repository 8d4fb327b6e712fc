namespace NorviMex.Sauron.Launcher
{
    /// <summary>
    /// Patches of an installed product (imported by LauncherData; nothing of it is used yet)
    /// </summary>
    public static class ProductPatch
    {
    }
}
