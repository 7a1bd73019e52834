/*
 * Keeps every decor item in one static list so that all items can be reset or hidden together. A
 * shared ItemSelected flag lets only the first Disable call take effect until a reset. An item hit
 * by an object named "Ecrou" is counted once per reset, lights up and triggers
 * FollowEcrou.ShakeCamera.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class MaintenanceGameDecorItem : MonoBehaviour
{
	public static bool ItemSelected;

	public static List<MaintenanceGameDecorItem> list;

	private bool alreadyTouched;

	private SpriteRenderer[] spriteRenderer;

	private Material savedMaterial;

	public Material lightedMaterial;

	private Vector3 savedScale;

	private void Start()
	{
		if (list == null)
		{
			list = new List<MaintenanceGameDecorItem>();
		}
		list.Add(this);
		spriteRenderer = GetComponentsInChildren<SpriteRenderer>();
		// Only the first child renderer's material is saved, and Reset applies it to every child
		// renderer.
		savedMaterial = spriteRenderer[0].material;
		savedScale = base.transform.localScale;
	}

	private void OnDestroy()
	{
		if (list != null)
		{
			list.Remove(this);
		}
	}

	public void Disable()
	{
		// ItemSelected is shared by all items, so after one item is disabled the others ignore
		// Disable until Reset clears the flag.
		if (!ItemSelected)
		{
			GetComponent<Collider2D>().enabled = false;
			base.transform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InQuad);
			ItemSelected = true;
		}
	}

	protected void DisableRender()
	{
		base.gameObject.SetActive(value: false);
	}

	public void Reset()
	{
		// Reactivates items hidden by DisableAll, then restores the collider, scale and materials.
		if (!base.gameObject.activeInHierarchy)
		{
			base.gameObject.SetActive(value: true);
		}
		GetComponent<Collider2D>().enabled = true;
		base.transform.localScale = savedScale;
		if (ItemSelected)
		{
			ItemSelected = false;
		}
		for (int i = 0; i < spriteRenderer.Length; i++)
		{
			spriteRenderer[i].material = savedMaterial;
		}
		// Clearing alreadyTouched lets a later collision count this item again.
		alreadyTouched = false;
	}

	public static void DisableAll()
	{
		for (int i = 0; i < list.Count; i++)
		{
			list[i].DisableRender();
		}
	}

	public static void ResetAll()
	{
		for (int i = 0; i < list.Count; i++)
		{
			list[i].Reset();
		}
	}

	private void OnCollisionEnter2D(Collision2D col)
	{
		// alreadyTouched keeps each item from calling MaintenanceGameMaster.AddDecor more than
		// once between resets.
		if (col.gameObject.name == "Ecrou" && !alreadyTouched)
		{
			MaintenanceGameMaster.AddDecor();
			for (int i = 0; i < spriteRenderer.Length; i++)
			{
				spriteRenderer[i].material = lightedMaterial;
			}
			FollowEcrou.ShakeCamera();
			alreadyTouched = true;
		}
	}
}
