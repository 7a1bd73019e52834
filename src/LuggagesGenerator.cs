/*
 * Runs an endless luggage conveyor for a pick-a-bag mini game. Awake fills a UIGrid with enough
 * randomly skinned bags to span the screen. Update slides them right while VerifyLuggage, every
 * half second, moves the bag that has left the right edge to the back of the line with a new skin.
 * Clicking a bag disables all clicks, hands it to BigLuggageHandler, speeds everything up tenfold,
 * then slows down and stops the bags after three seconds. Replay, wired to the popup's YES button,
 * restores speed, order, clicks and sound for another round.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class LuggagesGenerator : MonoBehaviour {

	public LuggageTransporterHandler luggageTransporter;
	public BigLuggageHandler bigLuggageHandler;

	public GameObject luggagePrefab;
	public string[] luggageSpriteNames;
	public int luggageDepth;

	public int maxWidth;
	private float originX;

	private List<GameObject> listLuggages;
	private Vector3 vectorBuffer;
	private GameObject goBuffer;
	private GameObject invokeRepeatGoBuffer;
	private UISprite spriteBuffer;

	private int luggageSize;
	private UIGrid luggageGrid;
	private float speed;
	/// <summary>
	/// Cleared after a pick so Update stops moving bags; Replay sets it again.
	/// </summary>
	private bool moveLuggages=true;
	/// <summary>
	/// Last sprite name given, so consecutive bags never repeat a skin.
	/// </summary>
	string lastModelBuffer = null;
    public static KeepLoadedAudioClip LuggageSoundEvent;
	public GameObject PopupConfirmation;

	int nbLuggagesNeeded;

    GameObject lastLuggageSelect;
    int indexLastLuggageSelect;

    private IEnumerator slowLuggageTransporterRoutine;

    /// <summary>
    /// Bags in their original grid order, used by Replay to rebuild listLuggages, including the bag
    /// removed on a pick.
    /// </summary>
    List<GameObject> baseListLuggage;

    void Awake(){
		if (AMTools.isHD) {
			maxWidth *= 2;
		}

        AudioManager.Instance.SetLobbyMusicMode(true);
        LuggageSoundEvent = AudioManager.Instance.PlaySound("event:/Specials/luggage_win");
		luggageGrid = GetComponent<UIGrid> ();

		speed = luggageTransporter.speed;

		luggageSize = maxWidth;
		// A negative cell width lays bags out leftward, so listLuggages[0] is the rightmost,
		// leading bag.
		luggageGrid.cellWidth = -luggageSize;

		vectorBuffer = transform.localPosition;
		// Places the grid half a bag left of the screen's left edge: width 1080 and bag 200 give x
		// = -540 - 100 = -640. HD in the editor assumes a width of 2048.
		vectorBuffer.x = (AMTools.isHD && Application.isEditor ? 2048 : Screen.width) / -2f - luggageSize / 2f;
		originX = vectorBuffer.x;
		transform.localPosition = vectorBuffer;

		// Divides the width by 1.5 bag widths and adds 3 spares: 1080 / 300 = 3.6, rounded up to
		// 4, plus 3 gives 7 bags.
		nbLuggagesNeeded = Mathf.CeilToInt((AMTools.isHD && Application.isEditor ? 2048 : Screen.width) / (luggageSize+Mathf.Abs(luggageGrid.cellWidth*0.5f))) + 3;
		Debug.Log ("Nb Luggages Needed :"+nbLuggagesNeeded);

		listLuggages = new List<GameObject>();

		for (int i = 0; i < nbLuggagesNeeded; i++) {
			Debug.Log ("Creating Luggage number " + i);
			goBuffer = NGUITools.AddChild (gameObject, luggagePrefab);
			goBuffer.name = "Luggage" + (i + 10);
			spriteBuffer = goBuffer.GetComponent<UISprite> ();
			spriteBuffer.depth = luggageDepth;
			// spriteBuffer already holds this bag's sprite, which ChangeLuggageModel uses and then
			// clears.
			ChangeLuggageModel (goBuffer);
            goBuffer.GetComponent<UIEventListener>().onClick += OnClick;
            listLuggages.Add (goBuffer);

		}
			
		luggageGrid.Reposition ();

        baseListLuggage = new List<GameObject>(listLuggages);

        InvokeRepeating ("VerifyLuggage", 0f, 0.5f);
        if (API_AM_Info.camFade != null) {
			API_AM_Info.camFade.StartFade (new Color (0, 0, 0, 0), API_AM_Info.loadDuration);
		}

		EventDelegate.Add (PopupConfirmation.transform.Find("YES").GetComponent<UIButton> ().onClick, Replay);

    }

	void Update(){
		if(!moveLuggages)return;
		for (int i = 0; i < listLuggages.Count; i++) {
			goBuffer = listLuggages [i];

			goBuffer.transform.Translate (Vector3.right * Time.deltaTime * speed, Space.Self);
		}
	}

	void VerifyLuggage(){
		invokeRepeatGoBuffer = listLuggages [0];

		vectorBuffer = invokeRepeatGoBuffer.transform.localPosition;

		// The leading bag's left edge, offset by originX, past half the width means it is fully
		// off the right side.
		if (vectorBuffer.x + originX - luggageSize *.5f >= (AMTools.isHD && Application.isEditor ? 2048 : Screen.width)*.5f) {
			listLuggages.Remove (invokeRepeatGoBuffer);
			listLuggages.Add (invokeRepeatGoBuffer);

			// Placed one cell left of the previous last bag, keeping the spacing.
			vectorBuffer.x = listLuggages [listLuggages.Count - 2].transform.localPosition.x + luggageGrid.cellWidth;
			invokeRepeatGoBuffer.transform.localPosition = vectorBuffer;
			ChangeLuggageModel (invokeRepeatGoBuffer);
		}
	}
		
	void ChangeLuggageModel(GameObject go){
		if (spriteBuffer == null) {
			spriteBuffer = go.GetComponent<UISprite> ();
		}
		// Redraws until the name differs from the last one, and also while both contain "rouge";
		// the loops end only if such a name exists, so the array needs at least two names and one
		// without "rouge".
		if (lastModelBuffer != null) {
			do {
				spriteBuffer.spriteName = luggageSpriteNames [UnityEngine.Random.Range (0, luggageSpriteNames.Length)];
			} while(spriteBuffer.spriteName == lastModelBuffer);
			while (lastModelBuffer.Contains("rouge")&&spriteBuffer.spriteName.Contains("rouge")){
				do {
					spriteBuffer.spriteName = luggageSpriteNames [UnityEngine.Random.Range (0, luggageSpriteNames.Length)];
				} while(spriteBuffer.spriteName == lastModelBuffer);
			}
			lastModelBuffer = spriteBuffer.spriteName;
		} else {
			spriteBuffer.spriteName = luggageSpriteNames [UnityEngine.Random.Range (0, luggageSpriteNames.Length)];
			lastModelBuffer = spriteBuffer.spriteName;
		}
		// Cleared so the next call reads the sprite of its own argument.
		spriteBuffer = null;
	}


    void OnClick(GameObject caller)
    {
        this.lastLuggageSelect = caller;
        indexLastLuggageSelect = listLuggages.IndexOf(caller);
        // Every bag stops accepting clicks, so only one pick happens per round.
        foreach (GameObject go in listLuggages)
        {
            go.GetComponent<UIEventListener>().onClick -= OnClick;
        }
        listLuggages.Remove(lastLuggageSelect);
        // Ten times speed while the picked bag opens; the coroutine later divides by 12.
        this.speed *= 10;
        luggageTransporter.speed *= 10;
        bigLuggageHandler.OpenLuggage(lastLuggageSelect);
        CancelInvoke("VerifyLuggage");
        this.slowLuggageTransporterRoutine = SlowLuggageTransporter(); 
        StartCoroutine(this.slowLuggageTransporterRoutine);
    }

    IEnumerator SlowLuggageTransporter()
    {
        yield return new WaitForSeconds(3);
        // Net speed is 10/12 of the original; the bags then stop, while the transporter keeps this
        // speed.
        luggageTransporter.speed /= 12;
        this.speed /= 12;
        moveLuggages = false;
    }

	void Replay()
    {
        moveLuggages = true;
        if (this.slowLuggageTransporterRoutine != null)
            StopCoroutine(slowLuggageTransporterRoutine);
        // Multiplying by 12/10 undoes the times 10, then divided by 12, of a finished pick: 10/12
        // × 12/10 = 1.
        luggageTransporter.speed = luggageTransporter.speed * 12f / 10f;
        this.speed = this.speed * 12f / 10f;
        // Puts the picked bag back under this grid with a new skin so Reposition includes it.
        lastLuggageSelect.transform.parent = transform;
        ChangeLuggageModel(lastLuggageSelect);
        bigLuggageHandler.ResetGain();
        luggageGrid.Reposition();
        listLuggages = new List<GameObject>(baseListLuggage);
        // Re-subscribes every child, each expected to carry a UIEventListener, including the
        // picked bag.
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).GetComponent<UIEventListener>().onClick += OnClick;
        }
        InvokeRepeating("VerifyLuggage", 0f, 0.5f);
        // Restarts the win sound with its click parameter back at 0.
        LuggageSoundEvent.SetParamValue("click", 0);
        LuggageSoundEvent.Stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        LuggageSoundEvent.Start();

    }
}
