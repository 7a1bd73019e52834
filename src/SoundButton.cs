/*
 * Toggles game audio on click and keeps a sprite showing whether any audio is on. The icon
 * refreshes at Start, after each click, and whenever the music or sound setting events fire.
 * Listeners added in Awake are removed in OnDestroy.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class SoundButton : MonoBehaviour
{
    private const string AudioOffPicto = "Picto_Sound_OFF";
    private const string AudioOnPicto = "Picto_Sound_ON";
    private UIButton _soundButton = null;
    [SerializeField] private UISprite _soundSprite = null;

    private void Awake()
    {
        _soundButton = GetComponent<UIButton>();
        SettingsPlayerPrefs.OnEnableMusicChanged.AddListener(RefreshIcon);
        SettingsPlayerPrefs.OnEnableSoundChanged.AddListener(RefreshIcon);
        EventDelegate.Add(_soundButton.onClick, ChangeMusicState);
    }

    private void Start()
    {
        RefreshIcon();
    }

    private void ChangeMusicState()
    {
        AudioManager.Instance.MuteOrUnmuteGame();
        RefreshIcon();
    }

    private void RefreshIcon()
    {
        // Shows ON if either channel is enabled, so music off with sounds on still shows ON. Only
        // both off gives OFF.
        _soundSprite.spriteName = AudioManager.Instance.MusicActivated || AudioManager.Instance.SoundsActivated
            ? AudioOnPicto
            : AudioOffPicto;
    }

    private void OnDestroy()
    {
        SettingsPlayerPrefs.OnEnableMusicChanged.RemoveListener(RefreshIcon);
        SettingsPlayerPrefs.OnEnableSoundChanged.RemoveListener(RefreshIcon);
    }
}
