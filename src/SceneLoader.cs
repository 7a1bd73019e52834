// The legacy scene hop, written from its callers: the parameters of the next scene (such as "from") are kept for it.
using System.Collections;
using UnityEngine.SceneManagement;

public static class SceneLoader
{
	public static Hashtable LoadingParameters = new Hashtable();

	public static void LoadScene(string sceneName, Hashtable parameters)
	{
		LoadingParameters = parameters ?? new Hashtable();
		SceneManager.LoadScene(sceneName);
	}
}
