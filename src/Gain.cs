using System;
using UnityEngine;

/// <summary>
/// Represents a gain accessible in the inspector.
/// </summary>
[Serializable]
public class Gain
{
	public string giftName;
	public GameObject giftObject;
}
