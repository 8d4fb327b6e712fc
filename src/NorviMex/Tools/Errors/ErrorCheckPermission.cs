/*
 * Checks a serialized list of Android permission names, records the ones not granted, and reports
 * error 406 when any are missing; the recorded names then fill the %perm% key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Android;

namespace NorviMex.Tools.Errors
{
    public class ErrorCheckPermission : ErrorInstanceCheckable
    {

        private const string PERMISSION_KEY = "%perm%";
        [SerializeField]
        private string[] permissions;

        private List<string> missingList;

        public ErrorCheckPermission()
        {
            data = new ErrorData()
            {
                code = "406",
                message = "Missing permissions on device\n"+PERMISSION_KEY
            };
        }

        public override void IsErrorExisting(Action<bool> Callback)
        {
            // With no permissions configured the check always passes, and the missing list from
            // any earlier check is left as it was.
            if (permissions != null && permissions.Length > 0)
            {
                bool anyMissing = false;
                // Rebuilt on each configured check, so names granted since the last check drop
                // out.
                missingList = new List<string>();
                foreach (var permission in permissions)
                {
                    if (!Permission.HasUserAuthorizedPermission(permission))
                    {
                        anyMissing = true;
                        missingList.Add(permission);
                    }
                }

                if (anyMissing)
                {
                    Callback?.Invoke(true);
                    return;
                }
            }
            Callback?.Invoke(false);
        }


        #region Dynamic
        public override DynamicValue GetDynamicValue()
        {
            if (missingList != null && missingList.Count > 0)
            {
                DynamicValue val = new DynamicValue();
                string perms = "";
                foreach (var missingPerm in missingList)
                {
                    // Each name ends with a newline, so missing A and B give "A\nB\n".
                    perms += missingPerm + "\n";
                }
                val.Push(PERMISSION_KEY, perms);
                return val;
            }
            // Returning null makes Log skip substitution, leaving the raw key in the message.
            return null;
        }
        #endregion
    }
}
