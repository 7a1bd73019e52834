// Stand-in for the iCloud key-value plug-in (iCloudBinding): there is no iCloud here, so no key value ever arrives.
using System;

public static class iCloudBinding
{
    public static event Action<string> OniCloudKeyGot;
}
