/*
 * Copies the bonus and obstacle counts into labels, so 3 becomes "3 x". It also shows the repair
 * check sprite once the repair bonus is taken, and refreshes on every physics step.
 */
using UnityEngine;

public class BobScoreDisplay : MonoBehaviour
{
    [SerializeField] private BobScoreData _scoreData;
    [SerializeField] private UISprite _checkRepareBonusSprite;
    [SerializeField] private UILabel _bonusNumberLabel;
    [SerializeField] private UILabel _obstacleNumberLabel;

	private void FixedUpdate()
	{
        _bonusNumberLabel.text = _scoreData.BonusPoints + " x";
        _obstacleNumberLabel.text = _scoreData.ObtsaclePoints + " x";
        _checkRepareBonusSprite.enabled = _scoreData.RepareBonusTaken;
    }
}
