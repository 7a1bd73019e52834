/*
 * Shows one multiplier per day and highlights each entry whose value equals the bonus, then keeps
 * that bonus for later reads. SetMultiplier passes each list value to the serialized Multiplier
 * slot at the same index, which localizes its day label and toggles its active or inactive
 * visuals.
 */
using System;
using I2.Loc;
using UnityEngine;

public class TCWheelMultiplier : MonoBehaviour
{
    [SerializeField]
    private Multiplier[] _multipliers;

    public float MultiplierBonus { get; private set; }
    
    public void SetMultiplier(float[] multiplierList, float multiplierBonus)
    {
        // multiplierList must not be longer than _multipliers, or the indexing throws.
        for (int i = 0; i < multiplierList.Length; i++)
        {
            // Floats are matched within 0.0001 rather than exactly, e.g. a value of 1.5 with bonus
            // 1.5 turns that day active.
            _multipliers[i].SetState(Math.Abs(multiplierList[i] - multiplierBonus) < 0.0001f, i, multiplierList[i]);
        }

        MultiplierBonus = multiplierBonus;
    }

    [Serializable]
    private class Multiplier
    {
        [SerializeField]
        private GameObject _active;

        [SerializeField]
        private GameObject _inactive;

        [SerializeField]
        private UILabel _dayLabel;

        [SerializeField]
        private UILabel _multiplierLabel;
        
        public void SetState(bool isActive, int index, float value)
        {
            // Day numbers start at 1: index 0 fills #DAY with "1".
            _dayLabel.text = LocalizationManager.GetTermTranslation("Popup/TCWheelPopup/Day").Replace("#DAY", (index + 1).ToString());
            _multiplierLabel.text = "x" + value;
            
            _active.SetActive(isActive);
            _inactive.SetActive(isActive == false);
        }
    }
}
