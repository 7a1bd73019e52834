// Stand-in for UniAndroidPermission: every permission requested is granted (and then reported as permitted).
using System;
using System.Collections.Generic;

public enum AndroidPermission { ACCESS_COARSE_LOCATION, READ_EXTERNAL_STORAGE, READ_PHONE_STATE, WRITE_EXTERNAL_STORAGE }

public static class UniAndroidPermission
{
    private static readonly HashSet<AndroidPermission> granted = new HashSet<AndroidPermission>();

    public static bool IsPermitted(AndroidPermission permission) => granted.Contains(permission);

    public static string GetPermittionStr(AndroidPermission permission) => "android.permission." + permission;

    /// <summary>
    /// Grants all at once; onDeny never fires, whereas a device user may refuse.
    /// </summary>
    public static void RequestPremissions(Action<string> onAllow, Action<string> onDeny, params AndroidPermission[] permissions)
    {
        foreach (AndroidPermission permission in permissions)
        {
            granted.Add(permission);
            onAllow?.Invoke(GetPermittionStr(permission));
        }
    }
}
