/*
 * Popup shown after a livery is sent to the market, reachable through the static instance. Open
 * puts the livery name into the localized title in place of "#NAME", plays the scale tween
 * forward, loads the picture and sets the aircraft name. Close plays the tween in reverse.
 */
using APIJSON.GLOBAL;
using UnityEngine;

public class SentSkinToMarketPopup : MonoBehaviour
{
    [SerializeField]
    UILabel title;

    [SerializeField]
    private TweenScale TweenScalePopup;

    [SerializeField]
    UITexture planeTexture;

    [SerializeField]
    UILabel planeName;

    public static SentSkinToMarketPopup instance;

    private void Awake()
    {
        // The first Awake claims the static instance. A later duplicate destroys only its own
        // component, not its GameObject.
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this);
        }
    }

    public void Close()
    {
		this.TweenScalePopup.PlayReverse();
    }

    public void Open(string liveryName, FullPicturePath skin, string aircraftName)
    {
        title.text = I2.Loc.LocalizationManager.GetTermTranslation("Prefab/SentMarketPopup/Title").Replace("#NAME", liveryName);
        this.TweenScalePopup.PlayForward();
        AMTools.LoadTexture(skin.GetDefaultResolution(), planeTexture, true);
        planeName.text = aircraftName;
    }
}
