/*
 * Builds and controls a row of footer buttons through static calls that go to one scene instance,
 * which Start registers. LoadFooter picks a FooterData entry by key and clones its buttons under
 * buttonsParent, placing them left to right. It also records the clones in the list that the
 * reset, reload and enable calls act on. Showing and closing use an alpha tween guarded by an open
 * flag, while ShowFooter and HideFooter switch the whole object on or off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

public class Footer : MonoBehaviour
{
	#region Fields

	private readonly List<FooterButtonBehaviour> _currentFooterButtons = new List<FooterButtonBehaviour>();
    public static List<FooterButtonBehaviour> CurrentFooterButtons => instance._currentFooterButtons;
    public int buttonOffset = 10;
    public TweenAlpha FooterTweenAlpha;
    public GameObject FooterNav;
    /// <summary>
    /// Set in Start, and every static member reads it; only GetFooterRect looks the instance up in
    /// the scene if it is still null.
    /// </summary>
    static Footer instance;
    /// <summary>
    /// Lets DisplayFooter and CloseFooter play the tween only when the state actually changes.
    /// </summary>
    bool _footerOpen;
    [SerializeField][Expandable]
	List<FooterData> footers;
    public GameObject buttonsParent;

    const int NewDesignOffset = 7;
	#endregion
    
    #region Unity Lifecycle

    void Start()
    {
        instance = this;
    }

	#endregion

	#region Public methods

    public static void LoadFooter(string footerStyle)
    {
        // Clearing both the children and the list first makes a second call replace the buttons
        // instead of adding to them.
        NGUITools.DestroyChildren(instance.buttonsParent.transform);
        instance._currentFooterButtons.Clear();
        try
        {
	        FooterData footer = instance.footers.Find(x => x.key == footerStyle);
	        if (footer == null) return; // a style the scene holds no data for: no buttons

        	float totalOffset = 0;
            for (int i = 0; i < footer.FooterButtons.Count; i++)
            {
	            GameObject instantiatedButton = NGUITools.AddChild(instance.buttonsParent, footer.FooterButtons[i].button.gameObject);
                // The first button sits at a fixed x, and each later one sits at the previous x
                // plus that button's background width plus NewDesignOffset plus buttonOffset: with
                // buttonOffset 10 and a first width of 100, the second lands at -897+100+7+10 =
                // -780.
                instantiatedButton.transform.localPosition = new Vector3(
	                i == 0 ? -897 : totalOffset + footer.FooterButtons[i-1].button.background.width + NewDesignOffset + instance.buttonOffset,
	                footer.height);

	            // The next iteration places its button relative to this x.
	            totalOffset = instantiatedButton.transform.localPosition.x;

				instance._currentFooterButtons.Add(instantiatedButton.GetComponent<FooterButtonBehaviour>());
			}
        }
        catch (Exception e)
        {
            throw e;
        }
    }
    
    public static UIRect GetFooterRect()
    {
        if (instance == null)
        {
            instance = FindObjectOfType<Footer>();
        }

        return instance.FooterNav.GetComponent<UIRect>();
    }

    public static void DisplayFooterStatic()
    {
        instance.DisplayFooter();
    }
    
    public void DisplayFooter()
    {
	        if (!_footerOpen)
	        {
	            FooterTweenAlpha.PlayForward();
	            _footerOpen = true;
	        }
    }

    public static void CloseFooterStatic(bool force = false)
    {
        instance.CloseFooter(force);
    }
    
    public void CloseFooter(bool force = false)
    {
        // With force set, the reverse tween plays even when the footer is already closed.
        if (_footerOpen | force)
        {
            FooterTweenAlpha.PlayReverse();
            _footerOpen = false;
        }
    }


    public static void HideFooter() 
    {
        ShowFooter(false);
    }

    public static void ShowFooter(bool show = true) 
    {
        // This is separate from the alpha tween and leaves _footerOpen as it was.
        instance.gameObject.SetActive(show);
    }

    public static void ResetFooterButtons () 
    {
        foreach (FooterButtonBehaviour footerButton in instance._currentFooterButtons)
        {
            footerButton.Reset();
        }
    }

    public static void ReloadFooter(List<FooterButtonBehaviour> savedButtons)
    {
        // Pairs each saved button with the current button at the same index, so savedButtons needs
        // at least as many entries as the current list.
        for (int index = 0; index < instance._currentFooterButtons.Count; index++)
        {
            instance._currentFooterButtons[index].Load(savedButtons[index]);
        }
    }

    public static void Enable(bool enabled) 
    {
        foreach (FooterButtonBehaviour footerButton in instance._currentFooterButtons)
        {
            footerButton.Enable(enabled);
        }
    }

	#endregion
}
