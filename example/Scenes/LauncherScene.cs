namespace NorviMex.Example
{
    public static partial class Scenes
    {
        /// <summary>The product app: Sauron's start with its credentials UI.</summary>
        private static void BuildLauncher()
        {
            BuildLauncherSauron();
        }
    }
}
