/*
 * Tutorial step reporting server step 2 and position step 5, where Action logs and asks the
 * manager for the next slide. While the object exists, each localization event rewrites its advice
 * label, and OnDestroy drops that subscription.
 */
using UnityEngine;

public class TutoElement4 : ATutoElement
{

	public override int _serverStep
	{
		get
		{
			return 2;
		}
	}
	
	public override int _positionStep
	{
		get
		{
			return 5;
		}
	}

	void Start()
	{
		I2.Loc.LocalizationManager.OnLocalizeEvent += LocalizeEvent;
	}

	public override void Init()
	{
		base.Init();
	}

	public override void Action() 
	{
		Debug.Log("Tuto4");
		_myManager.GoToNextSlide(true);
	}

	void OnDestroy()
	{
		I2.Loc.LocalizationManager.OnLocalizeEvent -= LocalizeEvent;
	}

	void LocalizeEvent()
	{
		string text = I2.Loc.ScriptLocalization.Get("Popup/PopupTuto4/Conseil/Label1");
		// The #CEONAME placeholder becomes the manager's CEO name in culture-invariant upper case.
		text = text.Replace("#CEONAME", _myManager._ceoName.ToUpperInvariant());
		this.transform.Find("Conseil/Sprite/Label").GetComponent<UILabel>().text = text;
	}
}
