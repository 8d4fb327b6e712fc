/*
 * Groups string key constants, three under the SHARED_ prefix and two under the USERDATA_ prefix;
 * the class holds no logic.
 */
using UnityEngine;
using Mono.Data.Sqlite;

/// <summary>
/// Constants for the database
/// </summary>
public static class DBCONSTANTS {
    public const string SHARED_USER_ACCOUNT_KEY = "useraccount";
    public const string SHARED_DEVICEID_KEY     = "DeviceID";
    public const string SHARED_BACKEND_MODE     = "isDevBackend";

    public const string USERDATA_ACCOUNT_KEY = "accountData";
    public const string USERDATA_TOKEN_KEY   = "token";
}
