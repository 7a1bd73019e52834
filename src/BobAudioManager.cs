/*
 * Routes a minigame's music and sound effects through AudioManager, using FMOD event paths set in
 * the inspector. A flag tracks the Bob theme, so repeated PlayBobTheme calls start it only once.
 * StopBobTheme fades the theme out and clears the flag so it can be played again.
 */
using UnityEngine;

public class BobAudioManager : MonoBehaviour
{
    [FMODUnity.EventRef]
    [SerializeField] private string _bobTheme = "event:/Musiques/mainTenance_game";
    [FMODUnity.EventRef]
    [SerializeField] private string _collisionSound = "event:/Specials/maintenance_game_collisions";
    [FMODUnity.EventRef]
    [SerializeField] private string _rewardSound = "event:/Specials/maintenance_game_reward";
    [FMODUnity.EventRef]
    [SerializeField] private string _collectSoundPath = "event:/Specials/maintenance_game_ticket";
    [FMODUnity.EventRef]
    [SerializeField] private string _finalSound = "event:/Specials/FW_win";

    private bool _bobThemeIsRunning;

    public void PlayBobTheme()
    {
        if (!_bobThemeIsRunning)
        {
            // Lobby music mode is turned on here; StopBobTheme passes the inverse of
            // restartLobbyMusic, so its default of true turns the mode back off.
            AudioManager.Instance.SetLobbyMusicMode(true);
            AudioManager.Instance.PlaySound(_bobTheme);
            _bobThemeIsRunning = true;
        }
    }

    public void StopBobTheme(bool restartLobbyMusic = true)
    {
        AudioManager.Instance.SetLobbyMusicMode(!restartLobbyMusic);
        AudioManager.Instance.StopSound(_bobTheme, FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        _bobThemeIsRunning = false;
    }

    public void PlayCollisionSound()
    {
        AudioManager.Instance.PlayOneShot(_collisionSound);
    }

    public void PlayRewardSound(int value)
    {
        // The reward value is sent as the event's "reward" parameter.
        AudioManager.Instance.PlaySoundWithoutSaveWithParam(_rewardSound, "reward", value);
    }

    public void PlayCollectSound()
    {
        AudioManager.Instance.PlayOneShot(_collectSoundPath);
    }

    public void PlayEndGameSound()
    {
        AudioManager.Instance.PlayOneShot(_finalSound);
    }
}
