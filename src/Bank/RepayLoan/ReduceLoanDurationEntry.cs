/*
 * Shows one duration-and-price option for RepayLoanMenu. A click toggles the entry's own selected
 * state and then reports the entry to the menu, which can read the pair back through
 * GetDurationInfos.
 */
using System.Collections.Generic;
using APIJSON.FINANCES;
using I2.Loc;
using UnityEngine;

namespace Bank.RepayLoan {
    public class ReduceLoanDurationEntry : MonoBehaviour {
        public UILabel DurationLabel;
        public UILabel PriceLabel;
        public GameObject SelectedLabel;
        public UIEventTrigger SelectTrigger;

        private bool _selected;
        private int _duration;
        private long _value;
        private RepayLoanMenu _menu;

        public void Set(int duration, long value, RepayLoanMenu menu) {
            _duration = duration;
            _value = value;
            _menu = menu;
            DurationLabel.text = duration + " " + LocalizationManager.GetTermTranslation("WeekDays/Weeks");
            PriceLabel.text = AMTools.AddCurrencyAndFormat(value);
            
            // Clicks always pass true, so the menu is told to update its input; each Set call adds
            // one more handler to the trigger.
            EventDelegate.Add(SelectTrigger.onClick, new EventDelegate(() => OnEntrySelected(true)));
        }

        /// <summary>
        /// The state flips before the menu is notified, so the menu sees this entry's new selected
        /// state.
        /// </summary>
        public void OnEntrySelected(bool updateInput) {
            if (_selected) {
                Disable();
            } else {
                Enable();
            }
            _menu.OnDurationSelected(this, updateInput);
        }

        public void Enable() {
            _selected = true;
            SelectedLabel.SetActive(true);
        }

        public void Disable() {
            _selected = false;
            SelectedLabel.SetActive(false);
        }

        public KeyValuePair<int, long> GetDurationInfos() {
            return new KeyValuePair<int, long>(_duration, _value);
        }
    }
}
