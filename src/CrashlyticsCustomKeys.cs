/*
 * Attaches context to crash reports through Crashlytics custom keys. Each setter writes one fixed
 * key: the current screen, the guided tour step, the AMPlus flag or the screen resolution. The
 * Email and HomeScreen constants are exposed for use by other code.
 */
using Firebase.Crashlytics;

public class CrashlyticsCustomKeys
{
    public const string Email = "email";
    private const string Screen = "Screen";
    private const string GuidedTour = "GuidedTour";
    private const string AMPlus = "AMPlus";
    private const string Resolution = "Resolution";
    public const string HomeScreen = "HomeScreen";

    public static void SetScreenKey(string screenName)
    {
        Crashlytics.SetCustomKey(Screen, screenName);
    }

    public static void SetGuidedTourKey(string guidedTourKey)
    {
        Crashlytics.SetCustomKey(GuidedTour, guidedTourKey);
    }
    public static void SetAMPlusKey(bool amPlus)
    {
        // The bool is stored as its ToString text, "True" or "False".
        Crashlytics.SetCustomKey(AMPlus, amPlus.ToString());
    }
    public static void SetResolutionKey(string resolution)
    {
        Crashlytics.SetCustomKey(Resolution, resolution);
    }
}
