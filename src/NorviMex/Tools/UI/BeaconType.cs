namespace NorviMex.Tools.UI
{
    /// <summary>What the UI shows in a scene, set by the scene's CYDATOBeacon.</summary>
    public enum BeaconType
    {
        MainMenu,
        InGameMenu,
        NoUI,
        NoMenu,
        Launcher
    }
}
