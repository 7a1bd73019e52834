/*
 * Rewrites a label every frame with the game count, the bonus and obstacle totals with their
 * averages, and the multiplier lists joined with dashes.
 */
using UnityEngine;

public class BobDebugInfoDisplay : MonoBehaviour
{
    [SerializeField] private BobDebugData _debugData;

    [Header("UI")]
    [SerializeField] private UILabel _text;

    private void Update()
    {
        _text.text = GetText();
    }

    private string GetText()
    {
        // The placeholder order must match the argument order below, which pairs each total with
        // its average.
        return
            string.Format("NGame: {0}\nBonus taken: {1} - Average {2}\nObstacles hit: {3} - Average {4}\nMultipliers: {5} - Average {6}",
            _debugData.NGame,
            _debugData.BonusPoints, _debugData.BonusPointAverage,
            _debugData.ObtsaclePoints, _debugData.ObtsacleTouchedAverage,
            string.Join(" - ", _debugData.Multipliers), string.Join(" - ", _debugData.MultipliersAverage));
    }
}
