/*
 * Final tutorial slide: Init scales in a star and the confirm button, and confirming calls EndTuto
 * on the manager instead of advancing to another slide.
 */
using System;
using UnityEngine;

public class TutoElement27 : ATutoElement
{
	public override int _serverStep
	{
		get
		{
			return 15;
		}
	}

	public override int _positionStep
	{
		get
		{
			return 27;
		}
	}

	private void Start()
	{
	}

	public override void Init()
	{
		base.Init();
		base.transform.Find("Star").GetComponent<TweenScale>().PlayForward();
		base.transform.Find("BtnValider").GetComponent<TweenScale>().PlayForward();
	}

	public override void Action()
	{
		Debug.Log("Tuto27");
		this._myManager.EndTuto();
	}
}
