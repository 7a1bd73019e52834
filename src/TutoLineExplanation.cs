/*
 * Walks the player through three explanation panels on how an aircraft's economy seats serve a
 * line's economy demand. Init starts a full-screen loader and fills the hub labels, plane textures
 * and capacity label from _myManager. SetSophia waits for line info, shows step 0 and ends the
 * loader. Each GoToNextStep advances _currentStep, activates only that step's panel, loads its
 * texture and shows its localized dialog along with the step's animation coroutine. That coroutine
 * re-enables the step's next button after a fixed wait.
 */
using System.Collections;
using static AM; // AM is the API root class
using DG.Tweening;
using Helper;
using I2.Loc;
using UnityEngine;

public class TutoLineExplanation : TutoMapDisplay
{
    #region Variables
    /// <summary>
    /// One tutorial step: the term for its dialog text, the panel active only while it is the
    /// current step, and an optional texture loader that UpdatePlaneTextures assigns at runtime for
    /// indices 1 and 2.
    /// </summary>
    [System.Serializable]
    class Explanation
    {
        public string TranslationKey;

        public GameObject Object;

        public WebTextureHelper textureHelper;
    }

    [SerializeField]
    Explanation[] _explanations;

    const string EcoCapacityKey = "Popup/Tuto/LineExplanation/Capacity";

    /// <summary>
    /// Index into _explanations; reset to 0 by Init and raised by one on each GoToNextStep.
    /// </summary>
    int _currentStep;

    #region Labels

    [SerializeField, Header("Labels")]
    UILabel _ecoCapacitylabel;

    [SerializeField]
    UILabel _startHubLabel;

    [SerializeField]
    UILabel _endHubLabel;

    [SerializeField]
    UILabel _startHubLabel2;

    [SerializeField]
    UILabel _endHubLabel2;

    [SerializeField]
    UILabel _ecoCapacityLabelAnimation;

    #endregion

    #region Textures

    [SerializeField, Header("Textures")]
    UITexture _planeTextureExplanation2;

    [SerializeField]
    UITexture _planeTextureExplanation3;

    #endregion

    #region Buttons

    [SerializeField, Header("Buttons")]
    UIElementToggler _nextButton01;

    [SerializeField]
    UIElementToggler _nextButton02;

    [SerializeField]
    UIElementToggler _nextButton03;

    #endregion

    #region Animation

    [SerializeField, Header("Animation")]
    UIWidget _explanationHub01;

    [SerializeField]
    UIWidget _explanationLine01;

    [SerializeField]
    TextureFill _explanationLine01Fill;

    [SerializeField]
    UIWidget _capacityAlpha;

    [SerializeField]
    GameObject _skipButton;

    #endregion
    #endregion

    #region Base Override

    public override void Init()
    {
        base.Init();
        // Ended by UpdateSophiaDisplay once line info is available.
        FullScreenLoader.InfiniteLoader.StaticBeginLoading("");
        _currentStep = 0;
        _nextButton01.Enable(false);
        UpdateDisplay();
    }

    protected override bool NextPopupShouldDisplayBackground()
    {
        return false;
    }

    protected override bool DisplayTransparentBackground()
    {
        return true;
    }

    #endregion

    void UpdateDisplay()
    {
        UpdateHubLabels();
        UpdatePlaneTextures();
        UpdateCapacityLabel();
    }

    /// <summary>
    /// Both the second and third panels show the same skin picture. The helpers are only stored
    /// here; UpdateExplanationObject loads each one when its step becomes current. Without a skin
    /// nothing is assigned.
    /// </summary>
    void UpdatePlaneTextures()
    {
        if (_myManager._aircraftProfile.skin != null)
        {
            string path = _myManager._aircraftProfile.skin.picturePath.GetDefaultResolution();
            _explanations[1].textureHelper = WebTextureHelper.Instantiate(path, _planeTextureExplanation2);
            _explanations[2].textureHelper = WebTextureHelper.Instantiate(path, _planeTextureExplanation3);
        }
    }

    /// <summary>
    /// The line name holds both hub names separated by '/', so "AAA/BBB" gives start "AAA" and end
    /// "BBB". Both label pairs get the same names so each panel can show them.
    /// </summary>
    void UpdateHubLabels()
    {
        string[] arr = _myManager._lineInfo.name.Split('/');

        string startHubName = arr[0];
        string endHubName = arr[1];

        _startHubLabel.text = startHubName;
        _endHubLabel.text = endHubName;
        _startHubLabel2.text = startHubName;
        _endHubLabel2.text = endHubName;
    }

    /// <summary>
    /// Starts the counter at the full economy demand; Animation(2) later lowers it by one aircraft
    /// load per leg.
    /// </summary>
    void UpdateCapacityLabel()
    {
        _ecoCapacitylabel.text =
            LocalizationManager.GetTermTranslation(EcoCapacityKey).Replace("#VALUE",
                _myManager._lineInfo.demand.eco.ToString());
    }

    void UpdateExplanationObject()
    {
        // Only the panel whose index equals _currentStep stays active, so entering step 1 hides
        // step 0's panel.
        for (int i = 0; i < _explanations.Length; i++)
        {
            _explanations[i].Object.SetActive(_currentStep == i);
        }

        // Null-conditional because a step may have no texture helper, for example when the
        // aircraft has no skin.
        _explanations[_currentStep].textureHelper?.Load();
        ShowSophia(_currentStep);
    }

    #region Next

    public void GoToNextStep()
    {
        _currentStep++;
        UpdateExplanationObject();
    }

    #endregion

    #region Sophia

    /// <summary>
    /// Polls once per frame until line info exists, since step 0's text substitutes demand values.
    /// </summary>
    IEnumerator UpdateSophiaDisplay()
    {
        while (_myManager._lineInfo == null) yield return null;

        ShowSophia(_currentStep);

        FullScreenLoader.InfiniteLoader.StaticEndLoading();
    }

    public override void SetSophia()
    {
        SophiaHelp.Instance.Display(SophiaHelp.DialogType.TopBig);
        StartCoroutine(UpdateSophiaDisplay());
    }

    /// <summary>
    /// Called for step 0 from UpdateSophiaDisplay and for later steps from UpdateExplanationObject.
    /// </summary>
    void ShowSophia(int step)
    {
        SophiaHelp.Instance.Display(dialogType, GetSophiaText(step), null, 80.0f);
        StartCoroutine(Animation(step));
    }

    /// <summary>
    /// Fills the placeholders in the step's translated text. While line info is still null, the
    /// text comes back with its placeholders untouched.
    /// </summary>
    string GetSophiaText(int step)
    {
        string toReturn = LocalizationManager.GetTermTranslation(_explanations[step].TranslationKey);

        if (_myManager._lineInfo != null)
        {
            switch (step)
            {
                case 0:
                    // Total demand across the three cabins: 300 eco + 40 business + 10 first gives
                    // 350, while #NBCLASSPASSENGERS shows only the 300 economy passengers.
                    int allpassanger = _myManager._lineInfo.demand.eco + _myManager._lineInfo.demand.business +
                                       _myManager._lineInfo.demand.first;
                    toReturn = toReturn.Replace("#NPASSENGERS", allpassanger.ToString());
                    toReturn = toReturn.Replace("#NBCLASSPASSENGERS", _myManager._lineInfo.demand.eco.ToString());

                    break;
                case 1:
                    toReturn = toReturn.Replace("#CAPACITY", _myManager._aircraftProfile.ecoSeats.ToString());
                    _nextButton02.Enable(false);
                    break;
                case 2:
                    toReturn = toReturn.Replace("#NGO", _myManager._aircraftProfile.ecoSeats.ToString());
                    toReturn = toReturn.Replace("#NBACK", _myManager._aircraftProfile.ecoSeats.ToString());
                    // Remaining demand after one outbound and one return flight, each carrying
                    // ecoSeats. With 500 eco demand and 150 seats, #NGO and #NBACK show 150 and
                    // #NLEFT shows 500 - 2 × 150 = 200.
                    int tmpSeats = _myManager._lineInfo.demand.eco - 2 * _myManager._aircraftProfile.ecoSeats;
                    toReturn = toReturn.Replace("#NLEFT", tmpSeats.ToString());
                    _nextButton03.Enable(false);
                    break;
            }
        }

        return toReturn;
    }

    #endregion

    #region Animations

    /// <summary>
    /// Plays the step's tweens and enables that step's next button once its timeline has run.
    /// </summary>
    IEnumerator Animation(int step)
    {
        switch (step)
        {
            case 0:
                //first block animation; show hub's name
                DOTween.To(x => { _explanationHub01.alpha = x; }, 0, 1f, 0.5f);
                //underlines the result
                DOTween.To(x => { _explanationLine01Fill.fill = x; }, 0, 1f, 1f).SetDelay(4.5f);
                DOTween.To(x => { _explanationLine01.alpha = x; }, 0, 1f, 0.5f);
                // Timeline: hub and line fade in over 0.5 s, the underline fills from 4.5 s to 5.5
                // s, and capacity fades in from 5.5 s to 6 s, which matches the 6-second wait
                // below.
                DOTween.To(x => { _capacityAlpha.alpha = x; }, 0, 1f, 0.5f).SetDelay(5.5f);

                yield return new WaitForSeconds(6f);
                _nextButton01.Enable();
                break;
            case 1:
                DOTween.To(x =>
                {
                    _explanations[step].Object.GetComponent<UIWidget>().alpha = x;
                }, 0, 1f, 0.5f);
                yield return new WaitForSeconds(2f);

                _nextButton02.Enable();
                break;
            case 2:
                DOTween.To(x =>
                {
                    _explanations[step].Object.GetComponent<UIWidget>().alpha = x;
                }, 0, 1f, 0.5f);
                
                // The plane flies to x = 410 after a 5 s delay over 1.5 s, arriving at 6.5 s; its
                // completion starts the counter update and the return leg.
                DOTween.To(
                        () => _planeTextureExplanation3.transform.localPosition,
                        x =>
                        {
                            _planeTextureExplanation3.transform.localPosition = x;
                        }, new Vector3(410, 0f, 0f), 1.5f)
                    .SetDelay(5f)
                    .OnComplete(() =>
                    {
                        // Mirrors the plane horizontally before it flies back to x = -410.
                        _planeTextureExplanation3.transform.localScale = new Vector3(-1, 1, 1);
                        // After the outbound flight the counter drops by one load, e.g. 500 - 150
                        // = 350, while a floating "-150" rises and fades.
                        int tmpSeats = _myManager._lineInfo.demand.eco - _myManager._aircraftProfile.ecoSeats;
                        _ecoCapacitylabel.text = LocalizationManager.GetTermTranslation(EcoCapacityKey)
                            .Replace("#VALUE", tmpSeats.ToString());
                        _ecoCapacityLabelAnimation.text = "-" + _myManager._aircraftProfile.ecoSeats;
                        DOTween.To(
                                () => _ecoCapacityLabelAnimation.transform.localPosition,
                                x => { _ecoCapacityLabelAnimation.transform.localPosition = x; }, new Vector3(32.3f, 105.5f, 0),
                                1.5f);
                        DOTween.To(() => _ecoCapacityLabelAnimation.color,
                                x => { _ecoCapacityLabelAnimation.color = x; },
                                new Color(1f, 1f, 1f, 0f), 1.5f)
                            .SetDelay(0.5f);
                        // The return leg starts 1.5 s after arrival and lasts 1.5 s, ending at 9.5
                        // s.
                        DOTween.To(() => { return _planeTextureExplanation3.transform.localPosition; },
                                x => { _planeTextureExplanation3.transform.localPosition = x; },
                                new Vector3(-410f, 0f, 0f), 1.5f)
                            .SetDelay(1.5f)
                            .OnComplete(() =>
                            {
                                // tmpSeats is the variable captured from the outer callback, so
                                // this subtraction continues from 350 to 200, which matches
                                // #NLEFT.
                                tmpSeats -= _myManager._aircraftProfile.ecoSeats;
                                _ecoCapacitylabel.text = LocalizationManager.GetTermTranslation(EcoCapacityKey)
                                    .Replace("#VALUE", tmpSeats.ToString());
                                // Puts the floating label back at its lower point in opaque white
                                // so the rise and fade replay for the return flight.
                                _ecoCapacityLabelAnimation.transform.localPosition =
                                    new Vector3(32.3f, 32.8f, 0);
                                _ecoCapacityLabelAnimation.color = Color.white;
                                _ecoCapacityLabelAnimation.text = "";
                                _ecoCapacityLabelAnimation.text = "-" + _myManager._aircraftProfile.ecoSeats;
                                DOTween.To(
                                        () => _ecoCapacityLabelAnimation.transform.localPosition,
                                        x =>
                                        {
                                            _ecoCapacityLabelAnimation.transform.localPosition = x;
                                        }, new Vector3(32.3f, 105.5f, 0),
                                        1.5f);
                                DOTween.To(() => _ecoCapacityLabelAnimation.color,
                                        x => { _ecoCapacityLabelAnimation.color = x; },
                                        new Color(1f, 1f, 1f, 0f), 1.5f)
                                    .SetDelay(0.5f);
                            });
                    });

                // Waits out the whole 9.5 s timeline before enabling the button.
                yield return new WaitForSeconds(9.5f);
                _nextButton03.Enable();
                break;
        }
    }

    #endregion
}
