/*
 * GET command for drm/licences that returns the licenses already linked to a device and those
 * still available, given a device id and a device type sent as URL variables.
 */
using System;
using NorviMex.Sauron.Network.Command;
using NorviMex.Sauron.RightsManagement;

public class GET_LicensesForDevice : GetCommand<GET_LicensesForDevice.Result>
{
    [Serializable]
    public struct Result
    {
        public LicenseData[] linked;
        public LicenseData[] available;
    }

    public GET_LicensesForDevice (string deviceMD5, string deviceSHA1, string deviceSHA256, string deviceType) {
        // Each hash is escaped before joining, so any comma inside one becomes %2C and the two
        // added commas are the only separators.
        string hash = Uri.EscapeDataString(deviceMD5)+","+ Uri.EscapeDataString(deviceSHA1) + "," + Uri.EscapeDataString(deviceSHA256);
        AddUrlVariable(hash, deviceType);
    }

    public GET_LicensesForDevice(string deviceIdFormated, string deviceType)
    {
        AddUrlVariable(deviceIdFormated, deviceType);
    }



    public override string RequestURL => "drm/licences";
}
