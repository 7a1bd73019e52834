/*
 * Keeps one instance: later copies destroy their GameObject in Awake. The static Update passes
 * stars and picture to that instance, so one must have awoken first.
 */
using UnityEngine;

public class HomePageProfilePicture : ProfilePicture
{
    private static HomePageProfilePicture _instance;
    private void Awake()
    {
        // Destroy every duplicate of this component
        if (_instance != null && (_instance != this))
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;
    }
    public static void Update(int stars, string profilePicture)
    {
        _instance.Initialize(stars, profilePicture);
    }
}
