/*
 * Records one round's score in a data object: counters for bonuses and obstacle bounces, a
 * repair-bonus flag, collected coins and the landing multiplier. ResetScore clears it through the
 * data object's own Reset at each round start.
 */
using UnityEngine;

public class BobScoreManager : MonoBehaviour
{
    [SerializeField]
    private BobScoreData _scoreData;

    public void ResetScore()
    {
        _scoreData.Reset();
    }

    public void OnBonusTaken()
    {
        _scoreData.BonusPoints++;
    }

    public void OnObstacleBounced()
    {
        _scoreData.ObtsaclePoints++;
    }

    public void OnRepareBonusTaken()
    {
        _scoreData.RepareBonusTaken = true;
    }

    public void AddAMCoins(int value)
    { 
        _scoreData.AMCoins += value;
    }

    public void SetMultiplier(int value)
    {
        _scoreData.Multiplier = value;
    }

    public BobScoreData GetScoreData()
    {
        return _scoreData;
    }
}
