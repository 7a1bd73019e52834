/*
 * Marks a landing slot for the nut, holding its multiplier and the coins placed in it. A landing
 * credits the coins and the multiplier to the score, raises an event and plays a reward sound.
 */
using UnityEngine;
using UnityEngine.Events;

public class ScoreContainerHandler : MonoBehaviour
{
    public UnityEvent OnNutLanded;

    [SerializeField]
    private BobScoreManager _scoreManager;
    [SerializeField]
    private GameObject _ecrou;
    [SerializeField]
    private AMCoinsHandler[] _amCoins;
    [SerializeField]
    private int _value;
    [SerializeField]
    private BobAudioManager _audioManager;

    private int _nCoins;

    /// <summary>
    /// Static, so every container shares it: the first landing anywhere blocks all others until any
    /// container's Reset clears it.
    /// </summary>
    private static bool _nutLanded;

    public void AddAMCoin()
    {
        // Coins are shown in array order, and the count is what a landing credits.
        _amCoins[_nCoins++].Enable(true);
    }

    public void Reset()
    {
        _nCoins = 0;
        _nutLanded = false;

        foreach (AMCoinsHandler coin in _amCoins)
        {
            coin.Enable(false);
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if(col.gameObject == _ecrou && !_nutLanded)
        {
            _nutLanded = true;
            _scoreManager.AddAMCoins(_nCoins);
            _scoreManager.SetMultiplier(_value);
            OnNutLanded.Invoke();
            _audioManager.PlayRewardSound(_value);
        }
    }

    public int GetValue()
    {
        return _value;
    }
}
