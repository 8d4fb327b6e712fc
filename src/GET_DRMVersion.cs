/*
 * GET command for the drm/version endpoint; the reply is read into Result, which holds an id, a
 * version string, a link, numeric and text size fields, a date and a name.
 */
using System;
using NorviMex.Sauron.Network.Command;
using NorviMex.Sauron.RightsManagement;

public class GET_DRMVersion : GetCommand<GET_DRMVersion.Result>
{
    [Serializable]
    public struct Result
    {
        public int id;
        public string version;
        public string link;
        public long size;
        public string formatedSize;
        public long date;
        public string name;
    }

    public GET_DRMVersion()
    {
    }

    public override string RequestURL => "drm/version";
}
