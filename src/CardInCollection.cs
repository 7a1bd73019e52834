/*
 * Shows one or two cards in a collection slot, each with a name label and an image. Each card is
 * set up once. An aircraft card gets its image through a web texture helper. Any other card loads
 * from Resources and, in HD with bundles ready, from an asset bundle instead. When the object is
 * inactive at setup, loading is held back and OnEnable starts it once the object becomes active.
 * OnEnable also reloads or resumes both images each time the object is re-enabled.
 */
using System.Collections;
using AssetBundles;
using UnityEngine;

public class CardInCollection : MonoBehaviour
{
 	[SerializeField] private GameObject _secondCardObject;
	[SerializeField] private UITexture _firstTexture;
	[SerializeField] private UITexture _secondTexture;
	[SerializeField] private UILabel _firstLabel;
	[SerializeField] private UILabel _secondLabel;
	
	/// <summary>
	/// These are created only for aircraft cards and kept so that OnEnable can load them again.
	/// </summary>
	private Helper.WebTextureHelper _webTextureHelper1;
	private Helper.WebTextureHelper _webTextureHelper2;
	/// <summary>
	/// These coroutines are kept so that OnEnable can start one that was created while the object
	/// was inactive.
	/// </summary>
	private IEnumerator _loadLocalImageRoutine1;
	private IEnumerator _loadLocalImageRoutine2;
	/// <summary>
	/// These flags make each Initialize method take effect only once. Later calls, even with a
	/// different path or label, are ignored.
	/// </summary>
	private bool _card1Initialized;
	private bool _card2Initialized;
	
	private const string AssetBundleName = "cardholder_illu_hd";
	
	/// <summary>
	/// Description: Initializes card in collection
	/// Parameters:
	/// isAircraft: card type, aircraft or not
	/// texturePath1 : texture path for "firstTexture"
	/// firstLabel: card name
	/// </summary>
	public void InitializeFirstCard(bool isAircraft, string texturePath1, string firstLabel)
	{
		if (!_card1Initialized)
		{
			if (isAircraft)
			{
				_webTextureHelper1 = Helper.WebTextureHelper.Instantiate(texturePath1, _firstTexture, null);
				// When the object is inactive in the hierarchy, loading is left to OnEnable.
				if (gameObject.activeInHierarchy)
				{
					_webTextureHelper1.Load(1, true, this);
				}
			}
			else
			{
				// The path is looked up under the "CartesSD/" folder, so "abc" becomes
				// "CartesSD/abc".
				var resourceRequest = Resources.LoadAsync<Texture>("CartesSD/" + texturePath1);
				_loadLocalImageRoutine1 = LoadLocalTexture(resourceRequest, texturePath1, _firstTexture);
				if (gameObject.activeInHierarchy)
				{
					StartCoroutine(_loadLocalImageRoutine1);
				}
			}
			// Each ":dollar:" becomes ":dollars:". For example, "Cost :dollar:" shows as "Cost
			// :dollars:".
			_firstLabel.text = firstLabel.Replace(":dollar:", ":dollars:");

			_card1Initialized = true;
		}
	}

	/// <summary>
	/// Description: Initializes card in collection
	/// Parameters:
	/// isAircraft: card type, aircraft or not
	/// texturePath2 : texture path for "secondTexture"
	/// secondLabel: card name
	/// </summary>
	public void InitializeSecondCard(bool isAircraft, string texturePath2, string secondLabel)
	{
		if (!_card2Initialized)
		{
			if (isAircraft)
			{
				_webTextureHelper2 = Helper.WebTextureHelper.Instantiate(texturePath2, _secondTexture, null);
				if (gameObject.activeInHierarchy)
				{
					_webTextureHelper2.Load(1, true, this);
				}
			}
			else
			{
				var resourceRequest = Resources.LoadAsync<Texture>("CartesSD/" + texturePath2);
				_loadLocalImageRoutine2 = LoadLocalTexture(resourceRequest, texturePath2, _secondTexture);
				if (gameObject.activeInHierarchy)
				{
					StartCoroutine(_loadLocalImageRoutine2);
				}
			}
			_secondLabel.text = secondLabel.Replace(":dollar:", ":dollars:");

			_card2Initialized = true;
		}
	}
	
	public void HideSecondCard()
	{
		_secondCardObject.SetActive(false);
	}

	private void OnEnable()
	{
		_webTextureHelper1?.Load(1, true, this);
		_webTextureHelper2?.Load(1, true, this);

		// Stopping first keeps the same enumerator from running twice. C# iterators are not reset,
		// so a finished routine does nothing when started again, and a partly run one resumes
		// where it stopped.
		if (_loadLocalImageRoutine1 != null)
		{
			StopCoroutine(_loadLocalImageRoutine1);
			StartCoroutine(_loadLocalImageRoutine1);
		}

		if (_loadLocalImageRoutine2 != null)
		{
			StopCoroutine(_loadLocalImageRoutine2);
			StartCoroutine(_loadLocalImageRoutine2);
		}
	}

	private IEnumerator LoadLocalTexture(ResourceRequest resourceRequest, string textureNameInAssetBundle, UITexture targetTexture)
	{
		// The Resources request is allowed to finish before either texture source is chosen.
		yield return new WaitWhile(() => !resourceRequest.isDone);
		
		// In HD with bundles initialized, the bundle texture with the same name is used. Otherwise
		// the Resources asset is used, and the "as" cast gives null if that asset is not a
		// Texture.
		if (AMTools.IsHd && LoadingScreen.BundleInitialized)
		{
			var loadAsset = AssetBundleManager.LoadAssetAsync(AssetBundleName, new AssetData(textureNameInAssetBundle, "Texture"));
			yield return loadAsset;
			var cardTexture = loadAsset.GetAsset<Texture>() as Texture2D;
			targetTexture.mainTexture = cardTexture;
		}
		else
		{
			targetTexture.mainTexture = resourceRequest.asset as Texture;
		}
	}
}
