/*
 * BtnClick deactivates every object in _arrayToClose and toggles _openArray; CloseAll deactivates
 * both.
 */
using UnityEngine;

public class BtnHamburgerMenu : MonoBehaviour
{
	public GameObject[] _arrayToClose;
	public GameObject _openArray;

	public void BtnClick()
	{
		if (_arrayToClose.Length > 0)
		{
			foreach (GameObject go in _arrayToClose)
			{
				go.SetActive (false);
			}
		}

		if (_openArray != null)
		{
			// Toggling means a second click hides what the first one opened.
			_openArray.SetActive(!_openArray.activeSelf);
		}
	}

	public void CloseAll()
	{
		foreach (GameObject go in _arrayToClose)
		{
			go.SetActive (false);
		}
		if (_openArray != null)
		{
			_openArray.SetActive(false);
		}
	}
}
