/*
 * Asset describing a footer: a key, a height and the button prefabs it shows, each wrapped in
 * FooterButtonDatas.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New FooterData", menuName = "Footer/FooterData")]
public class FooterData : ScriptableObject
{
	public string key;
	public int height;
	public List<FooterButtonDatas> FooterButtons;
}

[System.Serializable]
public class FooterButtonDatas
{
	public FooterButtonBehaviour button;
}
