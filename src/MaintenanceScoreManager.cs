/*
 * Keeps the maintenance game's running score, object score, coins and piston flag in one instance
 * reached through static methods. The static calls need an Awake to have run first. Reset zeroes
 * every total and also resets the game master's info.
 */
using UnityEngine;

public class MaintenanceScoreManager : MonoBehaviour
{
    bool isAddingScore;
    int currentScore;
    bool pistonGot;
    int amCoins;
    int currentScoreObjects;
    static MaintenanceScoreManager instance;

    private void Awake()
    {
        if (instance != null)
        {
            // Destroy(this) removes only this duplicate component, leaving its GameObject and the
            // first instance in place.
            Destroy(this);
            return;
        }

        instance = this;
    }

    public static void AddToScore(int value)
    {
        // Negative values lower the score; no bounds are checked.
        instance.currentScore += value;
    }

    public static void AddToScoreObjects(int value)
    {
        instance.currentScoreObjects += value;
    }

    public static void AddPiston()
    {
        instance.pistonGot = true;
    }

    public static void AddToAmCoins(int value)
    {
        instance.amCoins += value;
    }

    public static int GetCurrentScore()
    {
        return instance.currentScore;
    }
    public static int GetAmCoins()
    {
        return instance.amCoins;
    }
    public static int GetCurrentScoreObject()
    {
        return instance.currentScoreObjects;
    }
    public static bool GetPiston()
    {
        return instance.pistonGot;
    }

    public static void Reset()
    {
        instance.currentScore = 0;
        instance.currentScoreObjects = 0;
        instance.amCoins = 0;
        instance.pistonGot = false;

        MaintenanceGameMaster.ResetInfos();
    }
}
