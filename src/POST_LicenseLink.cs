/*
 * POST command to drm/licence-link that sends a device id, a license id and a device type so that
 * the license is linked to that device.
 */
using System;
using NorviMex.Sauron.Network.Command;
using UnityEngine;

public class POST_LicenseLink : PostCommand<POST_LicenseLink.Input, POST_LicenseLink.Response>
{
    [Serializable]
    public struct Input
    {
        public string deviceId;
        public int licenceId;
        public string deviceType;
    }

    // The answer is not read: only its error is
    [Serializable]
    public struct Response
    {
    }

    public POST_LicenseLink(Input i) : base(i)
    {
    }

    public override string RequestURL => "drm/licence-link";
}
