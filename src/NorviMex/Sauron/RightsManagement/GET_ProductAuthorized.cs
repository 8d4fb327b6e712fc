using NorviMex.Sauron.Network.Command;

namespace NorviMex.Sauron.RightsManagement
{
    /// <summary>
    /// Ask the backend for the licence of the connected user on a product (activate: use it on this device)
    /// </summary>
    public class GET_ProductAuthorized : GetCommand<LicenseData>
    {
        public GET_ProductAuthorized(int productId, bool activate)
        {
            AddUrlVariable(productId.ToString(), activate.ToString().ToLower());
        }

        public override string RequestURL => "drm/product-authorized";
    }
}
