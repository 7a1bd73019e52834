/*
 * Sets up one research level: its label, its availability mask, and each item under the Items
 * child. Items are counted as they report ready through AddReadyItem, which refreshes
 * ResearchUpdater's grid and clears its loading flag once all are in. Initialisation starts the
 * Init coroutine, and StopInitialisation can cancel it before later items are set up.
 */
using UnityEngine;
using System.Collections;
using APIJSON;

public class ResearchListLvl : MonoBehaviour
{
	private GameObject disableMask;
	// CONTENT REFERENCES
	public GameObject _itemReserve;

	private int _nbrItemReady;
	private int _nbrTot;
	public bool isItemLoaded
	{
		get
		{
			if (_nbrItemReady >= _nbrTot)
			{
				return true;
			}
			return false;

		} 
		private set
		{} 
	}

	void Start()
	{
		initCoroutine = null; 
		_nbrItemReady = 0;
		_itemReserve = this.transform.Find("Items").gameObject;
		disableMask = transform.Find("Disable").gameObject;
		// Places the level at x 2048 when it starts.
		this.transform.position = new Vector3(2048,0,0);
	}

	IEnumerator initCoroutine;
	private IEnumerator Init(APIJSON.RESEARCH.Level level, string slug, APIJSON.AIRCRAFTS.ResearchIds researchIds = null)
	{
		// The one-frame wait lets Start run first and fill the references read below.
		yield return null;
		string labelLvl = string.Empty;

		// An unknown slug leaves the label prefix empty.
		switch (slug)
		{
		case "general":
			labelLvl =  I2.Loc.ScriptLocalization.Get ("Prefab/ResearchList/Label/General");
			break;

		case "service":
			labelLvl =  I2.Loc.ScriptLocalization.Get ("Prefab/ResearchList/Label/Services");
			break;

		case "avions":
			labelLvl =  I2.Loc.ScriptLocalization.Get ("Prefab/ResearchList/Label/Avions");
			break;

		case "cargo":
			labelLvl =  I2.Loc.ScriptLocalization.Get ("Prefab/ResearchList/Label/Cargo");
			break;
		}

		disableMask.SetActive(!level.isAvailable);
		// Bracketed hex codes colour text in NGUI labels, and [-] ends each colour.
		transform.Find ("Label").GetComponent<UILabel>().text = "[575D69]" + labelLvl + "[-] [007ECA]#" + level.name + "[-]";
		_nbrTot = level.items.Length;

		for (int i = 0; i < level.items.Length; i++)
		{
			// Unavailable items lose their collider and count as ready at once; bonus, blank or
			// not-implemented ones get only their picture and skip full setup.
			if (!level.items[i].isAvailable)
			{
				_itemReserve.transform.Find(i.ToString()).GetComponent<BoxCollider>().enabled = false;
				AddReadyItem();
				if (level.items[i].isresearchlvlbonus || level.items[i].picturePath.Contains("vignette_blank.png") || level.items[i].picturePath.Contains("notImplemented"))
				{
					_itemReserve.transform.Find(i.ToString()).GetComponent<ResearchListItem>().InitNotImplemented(level.items[i]);
					continue;
				}
			}
			// Items are set up one per frame.
			yield return null;
			_itemReserve.transform.Find(i.ToString()).GetComponent<ResearchListItem>().Initialisation(level.items[i], researchIds);
		}
	}

	public void AddReadyItem()
	{
		_nbrItemReady++;
		// With zero items _nbrTot is 0, so isItemLoaded is true at once but this refresh is never
		// reached.
		if (_nbrItemReady >= _nbrTot)
		{
			ResearchUpdater.refreshGrid();
			ResearchUpdater._instance.isLoading = false;

		}
	}

	public void Initialisation(APIJSON.RESEARCH.Level level, string slug, APIJSON.AIRCRAFTS.ResearchIds researchIds = null)
	{
		gameObject.SetActive(true);
		initCoroutine = Init(level, slug, researchIds);
		StartCoroutine(initCoroutine);
	}

	public void StopInitialisation()
	{
		if (initCoroutine != null)
			StopCoroutine(initCoroutine);
	}

}
