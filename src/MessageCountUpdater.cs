/*
 * Keeps a static reference to itself so that UpdateText can be called statically.
 */
using UnityEngine;
using System;

public class MessageCountUpdater : MonoBehaviour
{
	public UILabel GlobalMessageLabel;
	public UILabel NewsMessageLabel;
	public UILabel AllianceMessageLabel;
	
	static MessageCountUpdater instance;
	
	void Start()
	{
		instance = this;
		timer = Time.time;
	}
	
	/// <summary>
	/// Copies the alliance label's number into the global label, or 0 when the player has no
	/// alliance (-1). Non-numeric text is logged, and calling this before Start has run leaves
	/// instance null.
	/// </summary>
	public static void UpdateText()
	{
		try
		{
			int allianceCount = API_AM_Info._id_alliance == -1 ? 0 : int.Parse(instance.AllianceMessageLabel.text);
			instance.GlobalMessageLabel.text = allianceCount.ToString();
		}
		catch(FormatException)
		{
			Debug.LogError("Format Exception in "+instance.name);
		}
	}


	float timer;
	
	void Update()
	{
		if(ResumeCompagnie.loaded && Time.time - timer > 3)
		{
			timer = Time.time;
		}
	}
}
