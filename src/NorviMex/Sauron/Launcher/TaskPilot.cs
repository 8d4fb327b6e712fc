namespace NorviMex.Sauron.Launcher
{
    /// <summary>
    /// Tasks run for the launcher (imported by LauncherData; nothing of it is used yet)
    /// </summary>
    public static class TaskPilot
    {
    }
}
