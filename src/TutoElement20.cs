/*
 * Tutorial slide with no setup of its own. Confirming it only advances the manager, which Start
 * looks up in the scene.
 */
using System;
using UnityEngine;

public class TutoElement20 : ATutoElement
{
	public override int _serverStep
	{
		get
		{
			return 13;
		}
	}

	public override int _positionStep
	{
		get
		{
			return 20;
		}
	}

	private void Start()
	{
		this._myManager = UnityEngine.Object.FindObjectOfType<TutoManager>();
	}

	public override void Init()
	{
	}

	public override void Action()
	{
		Debug.Log("Tuto20");
		this._myManager.GoToNextSlide(true);
	}
}
