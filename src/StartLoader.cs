/*
 * Gives static access to the loader instance registered in Start, so callers can begin, end or
 * kill loading without a reference; those calls do nothing until the instance exists.
 */
using static AM; // AM is the API root class
using APIJSON;
using I2.Loc;
using UnityEngine;

public class StartLoader : FullScreenLoader.BasicLoader
{
	private static StartLoader instance;

	protected override void Start()
	{
		base.Start();
		instance = this;
	}

	public static void StaticKillLoading()
	{
		if (instance)
		{
			instance.KillLoading();
		}
	}

	public static void StaticBeginLoading(string optionalLoadingText = "")
	{
		if (instance)
		{
			instance.BeginLoading(optionalLoadingText);
		}
	}

	public static void StaticEndLoading(float delay = 0)
	{
		if (instance)
		{
			instance.EndLoading(delay);
		}
	}

	public static void SetText(string text)
	{
		instance.SetLoadingTextIfNeeded(text);
	}
}
