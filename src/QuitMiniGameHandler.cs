/*
 * Leaves the luggage mini game. ReturnToTheGame stops its music, fades to black and starts a chain
 * that, after 1.5 seconds, sets five BugHandler objects active. After loadDuration more, the chain
 * loads UnloadingScene with Main as the next scene.
 */
using UnityEngine;
using System.Collections;

public class QuitMiniGameHandler : MonoBehaviour {

	public void ReturnToTheGame()
	{
        AudioManager.Instance.SetLobbyMusicMode(false);
        AudioManager.Instance.StopSound("event:/Specials/luggage_win", FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
		// Clears the overlay first so the fade starts from transparent.
		API_AM_Info.camFade.SetScreenOverlayColor (new Color (0, 0, 0, 0));
		API_AM_Info.camFade.StartFade (Color.black, API_AM_Info.loadDuration);
		API_AM_Info.enableFlash = false;
		if(BugHandler.instance.opened){
			BugHandler.instance.OpenbugSubmitter();         
		}
		GameCreator.isAvailable = false;

		StartCoroutine(UpdateBugHandlerContenu(true));
	}

	public IEnumerator UpdateBugHandlerContenu(bool active){
		yield return new WaitForSeconds (1.5f);
		BugHandler.instance.planeDisabler.SetActive(active);
		BugHandler.instance.deconnexion.SetActive(active);
		BugHandler.instance.profil.SetActive(active);
		BugHandler.instance.gestionDuCompte.SetActive(active);
		BugHandler.instance.resetCompany.SetActive(active);

		StartCoroutine (LoadScene ());
		yield return null;
	}

		private IEnumerator LoadScene()
		{
		// Waits out the fade started in ReturnToTheGame, which lasts loadDuration.
		yield return new WaitForSeconds(API_AM_Info.loadDuration);
        Hashtable parameters = new Hashtable();
        parameters.Add("noParams", false);
        parameters.Add("nextScene", "Main");
        parameters.Add("from", "Valises");
        SceneLoader.LoadScene("UnloadingScene", parameters);
    }
}
