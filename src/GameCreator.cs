using System.Collections;
using UnityEngine;

// The luggage mini-game's door in the main scene: asks the server whether the mini-game is open
// (FlightsInit calls GenerateGame at start), and launches it ("Valises" scene) from the buttons that offer it;
// QuitMiniGameHandler closes it and comes back to "Main".
public class GameCreator : MonoBehaviour
{
	public static bool isAvailable;

	public void GenerateGame()
	{
		AM.API.Minigame.OnMinigameAvaible -= OnMinigameAvailable;
		AM.API.Minigame.OnMinigameAvaible += OnMinigameAvailable;
		AM.API.Minigame.CheckMinigameAvailable();
	}

	private void OnMinigameAvailable(bool available)
	{
		AM.API.Minigame.OnMinigameAvaible -= OnMinigameAvailable;
		isAvailable = available;
	}

	public void LaunchMiniGame()
	{
		if (!isAvailable) return;
		API_AM_Info.camFade.SetScreenOverlayColor(new Color(0, 0, 0, 0));
		API_AM_Info.camFade.StartFade(Color.black, API_AM_Info.loadDuration);
		StartCoroutine(LoadMiniGameScene());
	}

	private IEnumerator LoadMiniGameScene()
	{
		yield return new WaitForSeconds(API_AM_Info.loadDuration);
		Hashtable parameters = new Hashtable();
		parameters.Add("noParams", false);
		parameters.Add("nextScene", "Valises");
		parameters.Add("from", "Main");
		SceneLoader.LoadScene("UnloadingScene", parameters);
	}
}
