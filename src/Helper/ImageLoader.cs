using JetBrains.Annotations;
using UnityEngine;
// using AM.Pool; (a namespace of a newer version; nothing in this file uses it)
using Facebook.Unity;
using UnityEngine.Networking;

namespace Helper
{
	[System.Serializable]
	public class TextureData
	{
		public string name;
		public Texture2D texture;
		public bool resized;
		
		public TextureData(string name)
		{
			this.name = name;
			resized = false;
		}

		public void SetTexture(Texture2D texture)
		{
			this.texture = texture;
		}
	}
	
	// ReSharper disable once InconsistentNaming
	[System.Serializable]
	public class FooterFilterItemData
	{
		public string translationKey;
		public int id;
		public FooterFilterItemData(string translationKey, int id)
		{
			this.translationKey = translationKey;
			this.id = id;
		}
	}
}
