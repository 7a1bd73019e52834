/*
 * Represents one card in the reward row. It starts face down and shows its rarity skin on both
 * faces. Its picture loads either from the card's aircraftPath or from a local resource, with an
 * HD asset bundle used when one is available. The card flips on tap or on request, and a tap flip
 * reports its index to the owner through a callback. Loads that cannot start while the object is
 * inactive are resumed in OnEnable.
 */
using System;
using System.Collections;
using AssetBundles;
using DG.Tweening;
using Facebook.Unity;
using Helper;
using I2.Loc;
using UnityEngine;
using Ease = DG.Tweening.Ease;

public class CardReward : MonoBehaviour
{
    #region Inspector Variables
    
    [SerializeField] private GameObject _backOfCard;
    [SerializeField] private GameObject _frontOfCard;
    [SerializeField] private BoxCollider _cardCollider;
    [SerializeField] private UILabel _cardEffectLabel;
    [SerializeField] private UITexture _frontCardTexture;
    [SerializeField] private UITexture _backCardTexture;
    [SerializeField] private GameObject[] _backRaritySkins;
    [SerializeField] private GameObject[] _frontRaritySkins;
    [SerializeField] private ParticleSystem _explosionPs;
    [SerializeField] private ParticleSystem _glitterPs;

    #endregion
    
    /// <summary>
    /// Stores the card data, index and callback. Only the card marked flippable gets an active
    /// collider. In the label, ":dollar:" becomes ":dollars:" and ":rdollar:" becomes ":rdollars:";
    /// the first replacement cannot touch the second token, because it has "r" before "dollar".
    /// </summary>
    public void InitializeParameters(APIJSON.SHOP.CARDHOLDER.BonusesActivated cardReward, int cardRewardIndex, Action<int> afterFlipDelegate, bool flippable)
    {
        _myCard = cardReward;
        _cardIndex = cardRewardIndex;
        _afterFlipDelegate = afterFlipDelegate;
        _flipped = false;
        _cardCollider.enabled = flippable;
        _cardEffectLabel.text = _myCard.label.Replace(":dollar:", ":dollars:").Replace(":rdollar:", ":rdollars:");
        SetBackAndFrontLooks();
        _backOfCard.SetActive(true);
        _frontOfCard.SetActive(false);
    }

    /// <summary>
    /// Does nothing if the card is already flipped, so the explosion, sound and callback happen at
    /// most once. dontUseDelegate is true on automatic flips, so CardFlipped does not slide the row
    /// a second time.
    /// </summary>
    public void FlipThisCard(bool dontUseDelegate = false)
    {
        if (_flipped)
        {
            return;
        }
        
        _flipped = true;
        _backOfCard.SetActive(false);
        _frontOfCard.SetActive(true);
        _explosionPs.Emit(1);
        _glitterPs.Play();
        
        if (!dontUseDelegate)
        {
            _afterFlipDelegate(_cardIndex);
        }

        PlayFlippedSound();
    }

    /// <summary>
    /// Shrinks the back to 0.9 in 0.1s, then springs the front to full scale with OutBack and flips
    /// without calling back.
    /// </summary>
    public void AutomaticCardFLip()
    {
        if (_flipped)
        {
            return;
        }

        _backOfCard.transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f),.1f).OnComplete(() =>
        {
            _frontOfCard.transform.DOScale(Vector3.one,0.25f).SetEase(Ease.OutBack);
           FlipThisCard(true);
        });
    }

    public void EnableCollider()
    {
        _cardCollider.enabled = true;
    }

    public bool IsFlipped()
    {
        return _flipped;
    }

    /// <summary>
    /// Coroutines and web loads cannot run on an inactive object, so they are skipped in
    /// SetBackAndFrontLooks and restarted here once the card is enabled. The routine is stopped
    /// first so it never runs twice at once.
    /// </summary>
    private void OnEnable()
    {
        _webTextureHelper?.Load(1f, true, this);
        if (_loadLocalImageRoutine != null)
        {
            StopCoroutine(_loadLocalImageRoutine);
            StartCoroutine(_loadLocalImageRoutine);
        }
    }

    /// <summary>
    /// With no aircraftPath the picture comes from local resources; otherwise WebTextureHelper
    /// fetches it. Rarities Common, Bronze, Silver and Gold show skin 0 to 3 on both faces, which
    /// requires the back skin array to be at least as long as the front one. Any other rarity
    /// throws.
    /// </summary>
    private void SetBackAndFrontLooks()
    {
        ResourceRequest req;
        if (string.IsNullOrEmpty(_myCard.aircraftPath))
        {
            _webTextureHelper = null;
            // The SD resource "CartesSD/" plus the slug is requested in every case;
            // LoadLocalTexture may then replace it with the HD bundle version.
            req = Resources.LoadAsync<Texture>("CartesSD/" + _myCard.slug);
            _loadLocalImageRoutine = LoadLocalTexture(req, _myCard.slug);
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(_loadLocalImageRoutine);
            }
        }
        else
        {
            _webTextureHelper = WebTextureHelper.Instantiate(_myCard.aircraftPath, _frontCardTexture, null);
            // Web pictures are drawn at a fixed 370 by 370.
            _frontCardTexture.width = 370;
            _frontCardTexture.height = 370;
            if (gameObject.activeInHierarchy)
            {
                _webTextureHelper.Load(1f, true, this);
            }
        }

        switch (_myCard.rarity)
        {
            case APIJSON.SHOP.CARDHOLDER.CardRarity.Common:
                for (int i = 0; i < _frontRaritySkins.Length; i++)
                {
                    _frontRaritySkins[i].SetActive(i == 0);
                    _backRaritySkins[i].SetActive(i == 0);
                }
                break;
            
            case APIJSON.SHOP.CARDHOLDER.CardRarity.Bronze:
                for (int i = 0; i < _frontRaritySkins.Length; i++)
                {
                    _frontRaritySkins[i].SetActive(i == 1);
                    _backRaritySkins[i].SetActive(i == 1);
                }
                break;

            case APIJSON.SHOP.CARDHOLDER.CardRarity.Silver:
                for (int i = 0; i < _frontRaritySkins.Length; i++)
                {
                    _backRaritySkins[i].SetActive(i == 2);
                    _frontRaritySkins[i].SetActive(i == 2);
                }
                break;
            
            case APIJSON.SHOP.CARDHOLDER.CardRarity.Gold:
                for (int i = 0; i < _frontRaritySkins.Length; i++)
                {
                    _backRaritySkins[i].SetActive(i == 3);
                    _frontRaritySkins[i].SetActive(i == 3);
                }
                break;
            
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
    
    
    /// <summary>
    /// Maps Common to Gold onto rarity parameter values 1 to 4 for the reveal sound; any other
    /// rarity throws.
    /// </summary>
    private void PlayFlippedSound()
    {
        switch (_myCard.rarity)
        {
            case APIJSON.SHOP.CARDHOLDER.CardRarity.Common:
                AudioManager.Instance.PlaySoundWithoutSaveWithParam(RevealCardSound, Rarity, 1);
                break;
            
            case APIJSON.SHOP.CARDHOLDER.CardRarity.Bronze:
                AudioManager.Instance.PlaySoundWithoutSaveWithParam(RevealCardSound, Rarity, 2);
                break;
 
            case APIJSON.SHOP.CARDHOLDER.CardRarity.Silver: 
                AudioManager.Instance.PlaySoundWithoutSaveWithParam(RevealCardSound, Rarity, 3);
                break;
            
            case APIJSON.SHOP.CARDHOLDER.CardRarity.Gold:
                AudioManager.Instance.PlaySoundWithoutSaveWithParam(RevealCardSound, Rarity, 4);
                break;
            
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Waits for the Resources request to finish. In HD mode with bundles initialised, it loads the
    /// same name from the cardholder_illu_hd bundle and shows that; otherwise it shows the SD
    /// resource.
    /// </summary>
    private IEnumerator LoadLocalTexture(ResourceRequest resourceRequest, string textureNameInAssetBundle)
    {
        yield return new WaitWhile(() => !resourceRequest.isDone);

        if (AMTools.IsHd && LoadingScreen.BundleInitialized)
        {
            var assetBundleLoading = AssetBundleManager.LoadAssetAsync(AssetBundleName, new AssetData(textureNameInAssetBundle, "Texture"));
        
            yield return assetBundleLoading;
        
            var texture = assetBundleLoading.GetAsset<Texture>() as Texture2D;
            _frontCardTexture.mainTexture = texture;
        }
        else
        {
            var texture = resourceRequest.asset as Texture;
            _frontCardTexture.mainTexture = texture;
        }
    }
    
    
    private APIJSON.SHOP.CARDHOLDER.BonusesActivated _myCard;
    private WebTextureHelper _webTextureHelper;
    /// <summary>
    /// Kept so OnEnable can restart a local load that could not run while the card was inactive.
    /// </summary>
    private IEnumerator _loadLocalImageRoutine;
    private UITexture _tempUiTexture;
    private Action<int> _afterFlipDelegate;
    private bool _flipped;
    private int _cardIndex;
    private const string AssetBundleName = "cardholder_illu_hd";
    private const string RevealCardSound = "event:/Specials/card_reveal";
    private const string Rarity = "rarity";
}
