/*
 * Singleton message popup: PrepareContents sets the body, translated when the text is a known
 * term, and stores the title key; DisplayMessage then opens it, and closing fires OnClose before
 * the base close.
 */
using UnityEngine;
using UnityEngine.Events;
using I2.Loc;

public class StandardMessagePopup : MicroPopup
{
    private static StandardMessagePopup _instance;
        
    public UnityEvent OnClose;
        
    public static void PrepareContents(string content, string title)
    {
        string translation;

        if (LocalizationManager.TryGetTranslation(content, out translation))
        {
            content = translation;
        }

        _instance.SetContent(content);
        // Only the key is stored here; Open applies it through ApplyHeader.
        _instance.HeaderInfo.HeaderTitleTranslationKey = title;
    }

    public static void DisplayMessage()
    {
        _instance.Open();
    }

    private void Awake()
    {
        _instance = this;
    }

    public override void Close()
    {
        OnClose.Invoke();
        base.Close();
    }
}
