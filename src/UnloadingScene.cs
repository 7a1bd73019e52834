// The root of the "UnloadingScene" scene that SceneLoader's callers pass through (GameCreator to the luggage game,
// QuitMiniGameHandler back): the scene left behind is gone once it starts; it loads the loading parameters' "nextScene".
using UnityEngine;
using UnityEngine.SceneManagement;

public class UnloadingScene : MonoBehaviour
{
	void Start()
	{
		Resources.UnloadUnusedAssets();
		SceneManager.LoadScene((string)SceneLoader.LoadingParameters["nextScene"]);
	}
}
