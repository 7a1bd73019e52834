/*
 * Sets up Play Games with saved games enabled each time this component is enabled, with debug
 * logging on, then makes it the active platform.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

public class GooglePlayGamesInit : MonoBehaviour {

    void OnEnable()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .EnableSavedGames()        
            .Build();
        
        // The configuration is applied before activation.
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;        
        PlayGamesPlatform.Activate();
        
    }
}
