/*
 * Holds one run's score state; Reset restores the starting values, with Multiplier starting at 1
 * rather than 0.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptables/Bob/BobScoreData")]
public class BobScoreData : ScriptableObject
{
    public bool RepareBonusTaken;

    public int BonusPoints;

    public int ObtsaclePoints;

    public int AMCoins;

    public int Multiplier;

    public void Reset()
    {
        RepareBonusTaken = false;
        BonusPoints = 0;
        ObtsaclePoints = 0;
        AMCoins = 0;
        Multiplier = 1;
    }
}
