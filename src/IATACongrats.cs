/*
 * Shows the congratulation illustration after an IATA action, playing three character alpha tweens
 * forward one after another, or in reverse when it follows a retirement. It closes by restoring
 * the home screen and reversing the scale tween.
 */
using System.Collections;
using UnityEngine;

public class IATACongrats : CongratsAnimations
{
	public TweenAlpha personnage1, personnage2, personnage3;

	public void Pop( string label, bool fromRetire )
	{
		base.PopBase();

		AnimateText( label );

        if (fromRetire)
        {
            // Setting all three textures to full alpha first gives the reverse tweens a visible
            // start.
            personnage1.GetComponent<UITexture>().alpha = 1f;
            personnage2.GetComponent<UITexture>().alpha = 1f;
            personnage3.GetComponent<UITexture>().alpha = 1f;

            StartCoroutine(StartReverseAnimation());
        }
        else
        {
            StartCoroutine(StartAnimation());
        }
    }

	/// <summary>
	/// Staggers the three tweens half a second apart, starting half a second after Pop.
	/// </summary>
	private IEnumerator StartAnimation()
	{
		yield return new WaitForSeconds(0.5f);
		this.personnage1.PlayForward();

		yield return new WaitForSeconds(0.5f);
		this.personnage2.PlayForward();

		yield return new WaitForSeconds(0.5f);
		this.personnage3.PlayForward();
	}

    private IEnumerator StartReverseAnimation()
    {
        yield return new WaitForSeconds(0.5f);
        this.personnage1.PlayReverse();

        yield return new WaitForSeconds(0.5f);
        this.personnage2.PlayReverse();

        yield return new WaitForSeconds(0.5f);
        this.personnage3.PlayReverse();
    }

    /// <summary>
    /// With no popup open, the whole home screen fades back in; otherwise only the clock,
    /// resources, setting and left-shortcut blocks do. DestroyMe is hooked to the tween's finish,
    /// so the object is removed after it scales out.
    /// </summary>
    public void Close()
	{
		// Reenabling home screen
		if ( API_AM_Info._currentPopup == null )
			MainRouter.HomePageLayoutAnimation.FadeInAll();
		else
			MainRouter.HomePageLayoutAnimation.FadeInArray( new HomePageBlockAnimation.BlockType[] {
                HomePageBlockAnimation.BlockType.Clock,
                HomePageBlockAnimation.BlockType.Resources,
                HomePageBlockAnimation.BlockType.Setting,
                HomePageBlockAnimation.BlockType.LeftShortcuts,
            } );
		
		this.tweenScale.AddOnFinished( new EventDelegate( new EventDelegate.Callback( DestroyMe ) ) );
		this.tweenScale.PlayReverse();
	}
}
