using System;
using UnityEngine;

/// <summary>
/// Permet de gérer l'incrémentation et la décrémentation d'un UISlider, progressivement lorsque le bouton est gardé pressé
/// </summary>
public class UISliderButton : MonoBehaviour
{
    [SerializeField] private bool _isPlusButton;
    [SerializeField] private BetterUISlider _slider;
    [SerializeField] private UIElementToggler _buttonToggler;
    [SerializeField] private UIEventTrigger _eventTrigger;
    [SerializeField] private UISliderButton _otherButton;
    
    [Tooltip("Put at true to deal manually of the state on/off of the slider button")]
    [SerializeField] private bool _updateButtonStateManually;

    [SerializeField] private float _minStep = MinStepDefault;
    
    private const float FirstStepDuration = 0.5f;
    private float Step => _isPlusButton ? _stepAbs : -_stepAbs;

    private bool IsMaxValue => Math.Abs(_slider.PercentageValue - 1) <= Epsilon;
    private bool IsMinValue => _slider.PercentageValue <= Epsilon;
    private float FirstStepValue => _minStep;

    private const float MinStepDefault = 0.01f;

    private const float MaxStep = 1f;
    
    private const float StepMultiplierPerSec = 0.02f;

    private float _stepAbs;
    
    private const float IncrementationsPerSec = 10f;

    private float _timeSinceLastIncrementation;
    private float _timeSincePress;

    private bool _isFirstStep;
    
    private const float Epsilon = 0.0001f;

    public delegate void OnSliderIncrementedHandler();

    public event OnSliderIncrementedHandler OnSliderIncremented;
    
    private bool _pressed;
    public bool IsPressed => _pressed;

    private bool _enabled;

    private void Awake()
    {
        if (!_updateButtonStateManually)
        {
            EventDelegate.Add(_slider.onChange, UpdateButtonState);
        }
        EventDelegate.Add(_eventTrigger.onPress, OnPress);
        EventDelegate.Add(_eventTrigger.onRelease, OnRelease);
    }

    private void OnDestroy()
    {
        _slider.onChange.Clear();
        _eventTrigger.onPress.Clear();
        _eventTrigger.onRelease.Clear();
    }

    /// <summary>
    /// S'occupe de désactiver le bouton si on arrive au bout du slider
    /// </summary>
    private void UpdateButtonState()
    {
        bool buttonReachedLimit = (_isPlusButton && IsMaxValue) || (!_isPlusButton && IsMinValue);
        Enable(!buttonReachedLimit);
    }

    /// <summary>
    /// Permet de désactiver manuellement le bouton (visuellement et fonctionnellement)
    /// </summary>
    /// <param name="enabled"></param>
    public void Enable(bool enabled)
    {
        _enabled = enabled;
        _buttonToggler.Enable(enabled);
        if (!enabled)
        {
            OnRelease();
        }
    }

    /// <summary>
    /// Incrémenter le slider
    /// </summary>
    private void IncrementSlider()
    {
        _timeSinceLastIncrementation = 0;
        _slider.Set(_slider.PercentageValue + Step);
        if (OnSliderIncremented != null)
        {
            OnSliderIncremented();
        }
    }

    /// <summary>
    /// Augmente progressivement l'incrémentation
    /// </summary>
    private void IncrementSliderStep()
    {
        _stepAbs = Math.Min(MaxStep, _stepAbs + StepMultiplierPerSec * _timeSinceLastIncrementation);
    }

    private void OnPress()
    {
        if (_otherButton != null && _otherButton.IsPressed)
        {
            return;
        }
        if (!_pressed && _enabled)
        {
            _pressed = true;
            _isFirstStep = true;
            _timeSincePress = 0f;
            ResetStep();
            IncrementSlider();
        }
    }

    private void OnRelease()
    {
        _pressed = false;
    }

    private void Update()
    {
        if (_pressed)
        {
            _timeSinceLastIncrementation += Time.deltaTime;
            _timeSincePress += Time.deltaTime;

            if (_isFirstStep && _timeSincePress >= FirstStepDuration)
            {
                _isFirstStep = false;
            }

            if (!_isFirstStep && _timeSinceLastIncrementation >= 1 / IncrementationsPerSec)
            {
                IncrementSliderStep();
                IncrementSlider();
            }
        }
    }

    private void ResetStep()
    {
        _stepAbs = FirstStepValue;
    }

    /// <summary>
    /// Permet de modifier le valeur du min step du slider (c'est-à-dire de combien il s'incrémente par clics)
    /// </summary>
    /// <param name="minStep"></param>
    public void SetMinStep(float minStep)
    {
        _minStep = minStep;
        ResetStep();
    }
    
    /// <summary>
    /// Permet de modifier le valeur du min step du slider (c'est-à-dire de combien il s'incrémente par clics) en donnant
    /// la valeur du step ainsi que la value maximum du slider
    /// </summary>
    /// <param name="minStep"></param>
    /// <param name="maxValue"></param>
    public void SetMinStepNotPercentage(long minStep, long maxValue)
    {
        _minStep = (float)minStep / maxValue;
        ResetStep();
    }

    /// <summary>
    /// Set le min step au step actuel du slider
    /// </summary>
    public void UseSliderMinStep()
    {
        if (_slider.numberOfSteps == 0)
        {
            return;
        }
        
        if (_slider.numberOfSteps == 1)
        {
            SetMinStep(1);
        }
        else
        {
            SetMinStep(1f / (_slider.numberOfSteps - 1));
        }
    }
}
