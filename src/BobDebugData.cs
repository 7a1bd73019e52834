/*
 * Accumulates bonus, obstacle and multiplier counts across several games so per-game averages can
 * be read back; Init zeroes every counter.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptables/Bob/BobDebugData")]
public class BobDebugData : ScriptableObject
{
    public int BonusPoints;

    public int ObtsaclePoints;

    public int[] Multipliers = new int[3];

    public int NGame;

    /// <summary>
    /// Each average divides by NGame, so with NGame at 0 the float division gives infinity or NaN
    /// rather than throwing.
    /// </summary>
    public float BonusPointAverage => (float)BonusPoints / (float)NGame;

    public float ObtsacleTouchedAverage => (float)ObtsaclePoints / (float)NGame;

    public float[] MultipliersAverage => new float[3]
    {
        (float)Multipliers[0] / (float)NGame,
        (float)Multipliers[1] / (float)NGame,
        (float)Multipliers[2] / (float)NGame
    };

    public void Init()
    {
        BonusPoints = 0;
        ObtsaclePoints = 0;
        Multipliers = new int[3];
        NGame = 0;
    }
}
