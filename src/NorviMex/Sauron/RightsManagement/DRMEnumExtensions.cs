using System.Collections.Generic;

namespace NorviMex.Sauron.RightsManagement
{
    public static class DRMEnumExtensions
    {
        /// <summary>
        /// True when the DRM keeps its data (account, licences, dates) in the local database
        /// </summary>
        public static bool NeedDataBaseAccess(this DRMEnum drm)
        {
            return drm == DRMEnum.ImmersiveDRM || drm == DRMEnum.OfflineDRM;
        }

        /// <summary>
        /// Arguments (name, default value) the DRM is set up with; null when it takes none
        /// </summary>
        public static List<KeyValuePair<string, string>> GetArguments(this DRMEnum drm)
        {
            return drm == DRMEnum.ViveportDRM ? ViveportDRM.GetArgs() : null;
        }
    }
}
