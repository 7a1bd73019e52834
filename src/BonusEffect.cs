/*
 * Shows one current shop bonus. InitializeParameters fills the title, either a remaining-use count
 * or a countdown, and a picture loaded from the web. UpdateCountdown is run once a second through
 * InvokeRepeating; it ticks the countdown down and, when it expires, destroys the element and
 * repositions the grid that held it.
 */
using System;
using Helper;
using I2.Loc;
using UnityEngine;

public class BonusEffect : MonoBehaviour
{
        [SerializeField] private UILabel _titleLabel = null;
        [SerializeField] private UILabel _countLabel = null;
        [SerializeField] private UILabel _countdownLabel = null;
        [SerializeField] private UITexture _uiTexture = null;
        [SerializeField] private GameObject _countdownObject = null;

        private APIJSON.SHOP.CurrentBonus _myBonusEffect;
        private bool _initialized;
        
        private WebTextureHelper _webTextureHelper;
        private TimeSpan _bonusEffectLifeTimeSpan;
        private UIGrid _uiGridReference;
        
        private const string UpdateCountdownMethodName = "UpdateCountdown";
        
        private string remainingTimeText;
        private string _timeIcon;
        
        public void InitializeParameters(APIJSON.SHOP.CurrentBonus bonusEffect, DateTime inGameDateTime, UIGrid uiGridRef) {
            // The bonus is stored before the guard, so a repeat call replaces it but leaves the
            // labels and countdown as they were first set.
            _myBonusEffect = bonusEffect;
            if (_initialized)
                return;

            _titleLabel.text = _myBonusEffect.label
                .Replace(":dollar:", ":dollars:")
                .Replace(":rdollar:", ":rdollars:");
            _countLabel.enabled = _myBonusEffect.remainingCount > 0;

            // A bonus with uses left shows the count; a bonus with none left shows the countdown
            // instead.
            _countdownObject.SetActive(_myBonusEffect.remainingCount == 0);
            if (_myBonusEffect.remainingCount == 0) {
                // Real-time bonuses count to the end date from the current UTC time, others from
                // the supplied in-game time; an end date 90 s after that time starts the span at
                // 90 s.
                _bonusEffectLifeTimeSpan =
                    _myBonusEffect.isRealTime ? _myBonusEffect.endDate.GetDateTime() - DateTime.UtcNow : _myBonusEffect.endDate.GetDateTime() - inGameDateTime;
                InvokeRepeating(UpdateCountdownMethodName, 0.2f, 1f);
            } else {
                _countLabel.text = LocalizationManager.GetTermTranslation("Popup/PopupBoutique/CurrentBonus/RemainingCount")
                    .Replace("#NB", _myBonusEffect.remainingCount.ToString());
            }


            if (_myBonusEffect.isRealTime) {
                _timeIcon = " :time_irl:";
            } else {
                _timeIcon = " :time_ig:";
            }

            remainingTimeText = LocalizationManager.GetTermTranslation("Popup/PopupBoutique/Cadeau/Cadeau/Timer/Label");

            _webTextureHelper = WebTextureHelper.Instantiate(_myBonusEffect.picturePath, _uiTexture);
            _webTextureHelper.Load(1f, true, this);
            _uiGridReference = uiGridRef;
            _initialized = true;
        }

        private void UpdateCountdown() {
            // Each call subtracts exactly one second rather than rereading the clock, so the shown
            // time follows the invoke rate: a 90 s span reads 89 s on the first tick, 0.2 s after
            // start.
            _bonusEffectLifeTimeSpan = _bonusEffectLifeTimeSpan.Add(TimeSpan.FromSeconds(-1));
            _countdownLabel.text = AMTools.FormatTime(_bonusEffectLifeTimeSpan, false) + _timeIcon;
            if (_bonusEffectLifeTimeSpan.TotalSeconds <= 0) {
                NGUITools.Destroy(gameObject);
                // Repositioned so the remaining bonus entries are laid out again without this one.
                _uiGridReference.Reposition();
            }
        }
}
