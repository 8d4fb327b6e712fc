using NorviMex.Sauron.Database;
using NorviMex.Sauron.Network.Command;

namespace NorviMex.Sauron.RightsManagement
{
    /// <summary>
    /// The products the account signed in may use
    /// </summary>
    public class POST_DRM_ProductAuth : PostCommand<string, ProductData[]>
    {
        public override string RequestURL => "drm/product-auth";
    }
}
