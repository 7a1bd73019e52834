/*
 * Re-anchors this widget whenever the UI camera's aspect changes by 0.01 or more. Start polls once
 * a frame for a parent UILayoutManager and registers with it so the manager can call
 * OptimizedUpdate; OnDestroy unregisters. ApplyRules tests every rule against the aspect and the
 * device's safe-area flag and applies each match in array order, so a later match overrides
 * earlier ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Class for controlling widgets in a screen/popup and making them anchored to menuElement from other screen/popup.
/// </summary>
public class UISpecialLinkedAnchor : MonoBehaviour, I_UISpecialAnchor
{
    [SerializeField] private LinkedAnchoringRule[] AnchoringRules;

    private Camera _uiCamera;
    private UIRect _widget;
    private float _lastCameraAspect;

    private UILayoutManager _manager;

    // Start is called before the first frame update
    IEnumerator Start()
    {
        _uiCamera = GetComponentInParent<Camera>();
        _widget = GetComponent<UIRect>();
        // Zero makes the first OptimizedUpdate apply the rules, since any usual aspect differs
        // from 0 by more than 0.01.
        _lastCameraAspect = 0;

        _manager = GetComponentInParent<UILayoutManager>();
        // Keeps polling while no manager is found, so registration may happen some frames after
        // Start begins.
        while (_manager == null)
        {
            _manager = GetComponentInParent<UILayoutManager>();
            yield return null;
        }
        
        _manager.RegisterUISpecialAnchor(this);
    }
    
    private void OnDestroy()
    {
        if (_manager != null)
        {
            _manager.RemoveUISpecialAnchor(this);
        }
    }
    
    public void OptimizedUpdate()
    {
        if (_uiCamera == null)
        {
            _uiCamera = GetComponentInParent<Camera>();
        }
        //Compare if there is a change in one of the settings we usually care (that is, different resolution ratio)
        if (Math.Abs(_uiCamera.aspect - _lastCameraAspect) < 0.01f)
        {
            return;
        }

        ApplyRules();
    }
    
    /// <summary>
    /// Can also be run from the component's context menu in the editor.
    /// </summary>
    [ContextMenu("Execute")]    
    private void ApplyRules()
    {
        if (_uiCamera == null)
        {
            _uiCamera = GetComponentInParent<Camera>();
        }
        
        if (_uiCamera == null)
        {
            return;
        }

        //Loop all Device Rules
        foreach (LinkedAnchoringRule rule in AnchoringRules)
        {
            switch (rule.RuleCondition)
            {
                case LinkedAnchoringRule.Condition.MoreThan:
                    if (_uiCamera.aspect > rule.ScreenAspect && rule.HasNotch == UILayoutManager.DeviceHaveSafeArea)
                    {
                        rule.ApplyRule(_widget);
                    }

                    break;
                case LinkedAnchoringRule.Condition.MoreOrEqualThan:
                    if (_uiCamera.aspect >= rule.ScreenAspect && rule.HasNotch == UILayoutManager.DeviceHaveSafeArea)
                    {
                        rule.ApplyRule(_widget);
                    }

                    break;
                case LinkedAnchoringRule.Condition.LessThan:
                    if (_uiCamera.aspect < rule.ScreenAspect && rule.HasNotch == UILayoutManager.DeviceHaveSafeArea)
                    {
                        rule.ApplyRule(_widget);
                    }

                    break;
                case LinkedAnchoringRule.Condition.LessOrEqualThan:
                    if (_uiCamera.aspect <= rule.ScreenAspect && rule.HasNotch == UILayoutManager.DeviceHaveSafeArea)
                    {
                        rule.ApplyRule(_widget);
                    }

                    break;
                case LinkedAnchoringRule.Condition.EqualTo:
                    // Uses the same 0.01 tolerance as the change check, so an aspect of 1.775
                    // matches a rule of 1.78.
                    if (Math.Abs(_uiCamera.aspect - rule.ScreenAspect) < 0.01f &&
                        rule.HasNotch == UILayoutManager.DeviceHaveSafeArea)
                    {
                        rule.ApplyRule(_widget);
                    }

                    break;
            }
        }

        // Stored even when no rule matched, so an unchanged aspect is not tested again on later
        // calls.
        _lastCameraAspect = _uiCamera.aspect;
    }

    #region EDITOR TOOLS

    /// <summary>
    /// Runs in the editor when inspector values change, registering with the manager and applying
    /// the rules at once so edits can be previewed without an aspect change.
    /// </summary>
    private void OnValidate()
    {
        if (enabled == false)
        {
            return;
        }
        
        _manager = GetComponentInParent<UILayoutManager>();
        if (_manager != null)
        {
            _manager.RegisterUISpecialAnchor(this);
        }

        if (_widget == null)
        {
            _widget = GetComponent<UIRect>();
        }

        ApplyRules();
    }

    #endregion EDITOR TOOLS
}
