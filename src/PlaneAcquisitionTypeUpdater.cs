using DG.Tweening;
using UnityEngine;

public class PlaneAcquisitionTypeUpdater : AMPopup
{
    static PlaneAcquisitionTypeUpdater _instance;
    
    [SerializeField]
    private UISlider slider;

    [SerializeField]
    private UIWidget RentalPanel;

    [SerializeField]
    private UIWidget BuyPanel;

    [SerializeField]
    private UILabel TitleLabel;

    [SerializeField]
    private UIPanel SoftClippedPanel;

    [SerializeField]
    private UIPanel ClippedPanel;

    private float currentPercentage;

    void Start()
    {
        _instance = this;
    }

    /// <summary>
    /// Set all the delegate needed for buttons
    /// </summary>
    public override void SetParameters()
    {
        base.SetParameters();

        PlaneAcquisitionTypeStaticHandler.Init(slider, false);

        //Follow the slider value changes
        EventDelegate.Add(slider.onChange, SliderChanged);
        //Subscribe to acquisition inner event
        PlaneAcquisitionTypeStaticHandler.OnChangedToBuy +=PlaneAcquisitionTypeStaticHandler_OnChangedToBuy;
        PlaneAcquisitionTypeStaticHandler.OnChangedToRental += PlaneAcquisitionTypeStaticHandler_OnChangedToRental;


        //Rent choise button
        EventDelegate.Add(transform.Find("NonClippedPanel/Rental/Button").GetComponent<UIEventTrigger>().onClick,()=> PlaneAcquisitionTypeStaticHandler.ChangeAcquisitionType(PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Rental));

        //Buy choise button
        EventDelegate.Add(transform.Find("NonClippedPanel/Buy/Button").GetComponent<UIEventTrigger>().onClick, () => PlaneAcquisitionTypeStaticHandler.ChangeAcquisitionType(PlaneAcquisitionTypeStaticHandler.PlaneAcquisitionType.Buy));

        //When you want to just quit
        EventDelegate.Add(transform.Find("NonClippedPanel/Close").GetComponent<UIEventTrigger>().onClick, () => AMPopupManager.ClosePopup());
    }

    /// <summary>
    /// When rent event is fired
    /// </summary>
    private void PlaneAcquisitionTypeStaticHandler_OnChangedToRental()
    {
        PlaneAcquisitionTypeStaticHandler.OnChangedToBuy -= PlaneAcquisitionTypeStaticHandler_OnChangedToBuy;
        PlaneAcquisitionTypeStaticHandler.OnChangedToRental -= PlaneAcquisitionTypeStaticHandler_OnChangedToRental;
        MoveSliderToFinalPosition();

        Sequence s = DOTween.Sequence();
        //Fade the panel regarding to the slider position
        s.Append(DOTween.To(() => { return RentalPanel.alpha; }, x => { RentalPanel.alpha = x; TitleLabel.alpha = x; SoftClippedPanel.alpha = x; ClippedPanel.alpha = x; }, 0, 0.2f));
        //Wait a little bit for slider move
        s.AppendInterval(0.2f);
        //The go with the next popup opening
        s.OnComplete(() => { AMPopupManager.instance.OpenPopup("Aircraft Buying", false); });
    }

    /// <summary>
    /// When buy event is fired
    /// </summary>
    private void PlaneAcquisitionTypeStaticHandler_OnChangedToBuy()
    {
        PlaneAcquisitionTypeStaticHandler.OnChangedToBuy -= PlaneAcquisitionTypeStaticHandler_OnChangedToBuy;
        PlaneAcquisitionTypeStaticHandler.OnChangedToRental -= PlaneAcquisitionTypeStaticHandler_OnChangedToRental;
        MoveSliderToFinalPosition();

        Sequence s = DOTween.Sequence();
        //Fade the panel regarding to the slider position
        s.Append(DOTween.To(() => { return BuyPanel.alpha; }, x => { BuyPanel.alpha = x; TitleLabel.alpha = x; SoftClippedPanel.alpha = x; ClippedPanel.alpha = x;  }, 0, 0.2f));
        //Wait a little bit for slider move
        s.AppendInterval(0.2f);
        //The go with the next popup opening
        s.OnComplete(() => { AMPopupManager.instance.OpenPopup("Aircraft Buying", false); });
    }

    /// <summary>
    /// All slider positionning and animation!
    /// </summary>
    private void MoveSliderToFinalPosition()
    {
        //Launch the position move
        slider.GetComponent<TweenPosition>().PlayForward();
        //Launch the scale move
        slider.GetComponent<TweenScale>().PlayForward();
    }

    public override void Init()
    {
        _loading = true;

        base.Init();
        BugHandler.SetCurrentPosition("Achat d'avion(Selection achat/location)");
        _refresh = false;
        _loading = false;
    }

    /// <summary>
    /// Handling tweening during slider value modification
    /// </summary>
    private void SliderChanged()
    {
        if(RentalPanel != null && BuyPanel != null)
        {
            if (slider.value > 0.5f)
            {
                currentPercentage = (slider.value - 0.5f) / (PlaneAcquisitionTypeStaticHandler.MAX_SLIDER_VALUE - 0.5f);
                BuyPanel.alpha = 1 - currentPercentage;
            }
            else if (slider.value < 0.5f)
            {
                currentPercentage = ((slider.value - PlaneAcquisitionTypeStaticHandler.MIN_SLIDER_VALUE) / (0.5f-0.1f));
                RentalPanel.alpha = currentPercentage;
            }
            else
            {
                currentPercentage = 1;
                RentalPanel.alpha = currentPercentage;
                BuyPanel.alpha = currentPercentage;
            }
        }
    }

    public override void Close()
    {
        PlaneAcquisitionTypeStaticHandler.OnChangedToBuy -= PlaneAcquisitionTypeStaticHandler_OnChangedToBuy;
        PlaneAcquisitionTypeStaticHandler.OnChangedToRental -= PlaneAcquisitionTypeStaticHandler_OnChangedToRental;

        if (AircraftBuyingParameters._instance)
        {
            AircraftBuyingParameters._instance.newHub = false;
        }
    }

    public override void Reset()
    {
        BuyPanel.alpha = 1f;
        TitleLabel.alpha = 1f;
        SoftClippedPanel.alpha = 1f;
        ClippedPanel.alpha = 1f;
        RentalPanel.alpha = 1;
        slider.value = 0.5f;
        slider.GetComponent<TweenPosition>().ResetToBeginning();
        slider.GetComponent<TweenScale>().ResetToBeginning();
        PlaneAcquisitionTypeStaticHandler.OnChangedToBuy -= PlaneAcquisitionTypeStaticHandler_OnChangedToBuy;
        PlaneAcquisitionTypeStaticHandler.OnChangedToRental -= PlaneAcquisitionTypeStaticHandler_OnChangedToRental;
    }


    /// <summary>
    /// Re-init the slider and subscribe again to the buy or rent events
    /// </summary>
    public override void StartAfterReset()
    {
        PlaneAcquisitionTypeStaticHandler.Init(slider,false);
        PlaneAcquisitionTypeStaticHandler.OnChangedToBuy += PlaneAcquisitionTypeStaticHandler_OnChangedToBuy;
        PlaneAcquisitionTypeStaticHandler.OnChangedToRental += PlaneAcquisitionTypeStaticHandler_OnChangedToRental;
    }
}
