/*
 * Scores a nut drop: when an object named "Ecrou" enters this trigger, it reports its value name
 * and enabled-coin count to MaintenanceGameMaster, clears decor, and plays a reward sound.
 * AddAmCoin enables coins one by one; Reset clears them.
 */
using System.Linq;
using UnityEngine;

public class EcrouValue : MonoBehaviour
{
	public string valueName;

	public BobAMCoinBonus[] AMCoins;

	public void AddAmCoin()
	{
		for (int i = 0; i < AMCoins.Length; i++)
		{
			// Enables only the first disabled coin; once all are enabled, the call does nothing.
			if (!AMCoins[i].Enabled)
			{
				AMCoins[i].Enabled = true;
				return;
			}
		}
	}

	public void Reset()
	{
		for(int i=0;i<AMCoins.Length;i++){
			AMCoins[i].Enabled = false;
		}
	}
	
	private void OnTriggerEnter2D(Collider2D col)
	{
		if (col.name == "Ecrou")
		{
			MaintenanceGameMaster.AddValue(valueName, AMCoins.Count(arg => arg.Enabled));
			MaintenanceGameDecorItem.DisableAll();
			if (AudioManager.Instance != null)
			{
				// Checks run in order 1, 2, 4, so a name like "14" plays reward 1.
				if (valueName.Contains("1"))
				{
					AudioManager.Instance.PlaySoundWithoutSaveWithParam("event:/Specials/maintenance_game_reward", "reward", 1);
				}
				else if (valueName.Contains("2"))
				{
					AudioManager.Instance.PlaySoundWithoutSaveWithParam("event:/Specials/maintenance_game_reward", "reward", 2);
				}
				else if (valueName.Contains("4"))
				{
					AudioManager.Instance.PlaySoundWithoutSaveWithParam("event:/Specials/maintenance_game_reward", "reward", 4);
				}
			}
		}
	}

	public static void ResetAll()
	{
		// FindObjectsOfType returns only active objects, so inactive ones keep their coins.
		foreach (var value in FindObjectsOfType<EcrouValue>())
			value.Reset();
	}
}
