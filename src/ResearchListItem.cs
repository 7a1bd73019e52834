/*
 * Fills one research entry with its highlight, step toggles, picture and click handler. It reports
 * to the ResearchListLvl two levels up once its picture is ready or has failed. Pictures come from
 * CacheHandler: a cached texture is used at once. Otherwise the item subscribes to the shared
 * static cache events, filters them by its own cache key, and unsubscribes after a match or in
 * OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using APIJSON;

public class ResearchListItem : MonoBehaviour
{
	/// <summary>
	/// Set in Start to this object, so LoadTexture needs Start to have run.
	/// </summary>
	private GameObject _texture;

	private  string		itemName;
	public string Id()
	{
		return _id;
	}
	private string _id;
	private APIJSON.RESEARCH.Item _save;
	string stepId = string.Empty;

	void Start()
	{
		_texture = gameObject;
	}

	public void Initialisation(APIJSON.RESEARCH.Item item, APIJSON.AIRCRAFTS.ResearchIds researchIds = null)
	{
		// The dictionary holds _save and _id as they were before this call, since both are
		// assigned only inside the callback.
		Dictionary<string, object> dicoAction = new Dictionary<string, object> ();
		dicoAction.Add ("_save", _save);
		dicoAction.Add ("_id", this._id);
		dicoAction.Add ("transform", this.transform);
		AMTools.CallBackFunction<NullReferenceException>("ServicesUpdater.OnServicesCategoryResquestFinished", gameObject, dicoAction, () =>
		{
			_save = item;
			_id = item.id.ToString();

			if (item.completed == true) {
				Debug.Log ("halloooooo");
			}

			if (researchIds != null && _id == researchIds.itemId.ToString())
			{
				this.transform.Find("HighLight").gameObject.SetActive(true);
			}
			else
			{
				this.transform.Find("HighLight").gameObject.SetActive(false);
			}

			// Step toggles are children named by index under Toogles. Unlocked steps show the
			// check_ok sprite, and the HighLight marker is moved onto the step matching
			// researchIds.stepId.
			for (int i = 0; i < item.steps.Length; i++)
			{
				this.transform.Find("Toogles/" + i).gameObject.SetActive(true);

				if (item.steps[i].unlocked)
				{
					this.transform.Find("Toogles/" + i).GetComponent<UISprite>().spriteName = "check_ok";
				}

				if (researchIds != null && item.steps[i].stepId == researchIds.stepId)
				{
					this.transform.Find("Toogles/HighLight").gameObject.SetActive(true);
					this.transform.Find("Toogles/HighLight").localPosition = this.transform.Find("Toogles/" + i).localPosition;
				}
			}

			LoadTexture(item.picturePath);

			if (researchIds != null)
			{
				stepId = researchIds.stepId.ToString();
				EventDelegate.Add(this.transform.GetComponent<UIEventTrigger>().onClick, delegate
				{
					ResearchUpdater.OpenResearchDetail(_save, stepId);
				});
			}
			else
			{
				EventDelegate.Add(this.transform.GetComponent<UIEventTrigger>().onClick, delegate
				{
					ResearchUpdater.OpenResearchDetail(_save);
				});
			}
		});
	}

	public void InitNotImplemented(APIJSON.RESEARCH.Item item)
	{
		LoadTexture(item.picturePath);
	}

	public void LoadTexture(string url)
	{
		// Builds the cache key from the last two path segments joined by a dash, minus any query
		// string, ending in .png. Example: a/b/c/d.jpg?v=1 gives c-d.jpg?v=1, then c-d.jpg, then
		// c-d.jpg.png. The URL needs at least one slash.
		string saveUrl = url;
		saveUrl = WWW.UnEscapeURL(saveUrl);
		string[] splitedName = saveUrl.Split('/');
		saveUrl = splitedName[splitedName.Length - 2] + "-" + splitedName[splitedName.Length - 1];
		string[] extension = saveUrl.Split('?');
		if (extension[0].Contains("png"))
		{
			saveUrl = extension[0];
		}
		else
		{
			saveUrl = extension[0] + ".png";
		}

		itemName = saveUrl;
		Texture2D texture = null;
		if (CacheHandler.IsItemExisting(saveUrl, out texture))
		{
			_texture.GetComponent<UITexture>().mainTexture = texture;
			transform.parent.parent.GetComponent<ResearchListLvl>().AddReadyItem();
		}
		else
		{
			// The events are static and shared by every item, so the handlers compare the name
			// with itemName.
			CacheHandler.OnTextureCached += CheckForTexture;
			CacheHandler.OnTextureFailedToCache += OnTextureFailedToCache;

			CacheHandler.AddToCache(url, saveUrl, false, true);
		}
	}

	/// <summary>
	/// A failed picture still counts as ready so the level can finish loading.
	/// </summary>
	private void OnTextureFailedToCache(string name)
	{
		if (name == itemName)
		{
			if (transform.parent.parent.GetComponent<ResearchListLvl>() != null)
			{
				transform.parent.parent.GetComponent<ResearchListLvl>().AddReadyItem();
			}
			CacheHandler.OnTextureCached -= CheckForTexture;
			CacheHandler.OnTextureFailedToCache -= OnTextureFailedToCache;
		}
	}

	public void CheckForTexture(string name, Texture2D texture)
	{
		if (name == itemName)
		{
			_texture.GetComponent<UITexture>().mainTexture = texture;
			transform.parent.parent.GetComponent<ResearchListLvl>().AddReadyItem();

			CacheHandler.OnTextureCached -= CheckForTexture;
			CacheHandler.OnTextureFailedToCache -= OnTextureFailedToCache;
		}
	}

	void OnDestroy()
	{
		CacheHandler.OnTextureCached -= CheckForTexture;
		CacheHandler.OnTextureFailedToCache -= OnTextureFailedToCache;
	}
}
