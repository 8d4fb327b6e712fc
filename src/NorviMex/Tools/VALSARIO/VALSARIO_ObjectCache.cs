using System.Collections.Generic;

namespace NorviMex.Tools.VALSARIO
{
    /// <summary>
    /// The toolkit's objects that are active in the scene.
    /// </summary>
    public static class VALSARIO_ObjectCache
    {
        public static List<VALSARIO_BasicTeleport> registeredTeleporters = new List<VALSARIO_BasicTeleport>();
    }
}
