/*
 * Slides one home page block out of view and back with a position tween. Init takes the block's
 * current position as the tween start and sets the end point by offsetting it in the chosen
 * direction. FadeOut plays forward and deactivates the block when the tween finishes. FadeIn
 * activates the block and plays in reverse back to the start position. Both raise OnAnimationStart
 * at once and OnAnimationEnd when the tween finishes.
 */
using System;
using UnityEngine;

public class HomePageBlockAnimation : MonoBehaviour
{
    #region Fields
    public enum Direction
    {
        Left,
        Right,
        Top,
        Bottom,
        LeftBottom,
        LeftTop,
        RightBottom,
        RightTop,
    }
    public TweenPosition BlockTweenPosition;

    public Direction AnimationDirection;
    /// <summary>
    /// An offset in UI units along each axis, doubled on HD screens by Init.
    /// </summary>
    public short AnimationAmount;

    /// <summary>
    /// A tag that lets a manager pick blocks by type.
    /// </summary>
    public BlockType CurrentBlockType;

    /// <summary>
    /// Set by Init so that FadeOut initializes lazily only once.
    /// </summary>
    bool _initialized = false;
    #endregion

    #region Public methods

    public void Init()
    {
        _initialized = true;

        // Captures the block's resting position as the tween start, so Init must run while the
        // block is at its shown position.
        BlockTweenPosition.SetStartToCurrentValue();

        // Example: AnimationAmount 40 on an HD screen gives an offset of 80.
        short animationAmount = (short)(AnimationAmount * (AMTools.IsHd ? 2 : 1));
        switch (AnimationDirection)
        {
            case Direction.Left:
                BlockTweenPosition.to = BlockTweenPosition.from + Vector3.left * animationAmount;
                break;
            case Direction.Right:
                BlockTweenPosition.to = BlockTweenPosition.from + Vector3.right * animationAmount;
                break;
            case Direction.Top:
                BlockTweenPosition.to = BlockTweenPosition.from + Vector3.up * animationAmount;
                break;
            case Direction.Bottom:
                BlockTweenPosition.to = BlockTweenPosition.from + Vector3.down * animationAmount;
                break;
            case Direction.LeftBottom:
                // Diagonal directions offset both axes by the full amount. For example, LeftBottom
                // with an offset of 80 moves the block by (-80, -80, 0), not by 80 along the
                // diagonal.
                BlockTweenPosition.to = BlockTweenPosition.from + Vector3.down * animationAmount + Vector3.left * animationAmount;
                break;
            case Direction.LeftTop:
                BlockTweenPosition.to = BlockTweenPosition.from + Vector3.up * animationAmount + Vector3.left * animationAmount;
                break;
            case Direction.RightBottom:
                BlockTweenPosition.to = BlockTweenPosition.from + Vector3.down * animationAmount + Vector3.right * animationAmount;
                break;
            case Direction.RightTop:
                BlockTweenPosition.to = BlockTweenPosition.from + Vector3.up * animationAmount + Vector3.right * animationAmount;
                break;
            default:
                // Reached only for a value outside the declared enum members, such as an int cast
                // into Direction.
                throw new ArgumentOutOfRangeException();
        }
    }

    public delegate void OnAnimationStartHandler();
    public event OnAnimationStartHandler OnAnimationStart;

    public delegate void OnAnimationEndHandler();
    public event OnAnimationEndHandler OnAnimationEnd;

    void AnimationStart()
    {
        // The event is null when nothing is subscribed, so it is checked before being invoked.
        if (OnAnimationStart != null)
        {
            OnAnimationStart();
        }
    }

    void AnimationEnd()
    {
        if (OnAnimationEnd != null)
        {
            OnAnimationEnd();
        }
    }

    public void FadeIn()
    {
        AnimationStart();

        // The finish list is cleared before the new callback is added, so only the latest fade's
        // completion runs and callbacks from earlier fades don't stack.
        BlockTweenPosition.onFinished.Clear();
        EventDelegate.Add(BlockTweenPosition.onFinished, delegate
        {
            AnimationEnd();
        });

        // The block is activated before the reverse play, since FadeOut leaves it inactive.
        BlockTweenPosition.gameObject.SetActive(true);
        // FadeIn doesn't call Init; it uses whatever from and to values the tween already holds.
        BlockTweenPosition.PlayReverse();
    }

    public void FadeOut()
    {
        if (!_initialized)
        {
            Init();
        }

        AnimationStart();

        BlockTweenPosition.onFinished.Clear();
        EventDelegate.Add(BlockTweenPosition.onFinished, delegate
        {
            // The block is deactivated only after it has slid out, so it stays visible during the
            // motion.
            BlockTweenPosition.gameObject.SetActive(false);
            AnimationEnd();
        });
        BlockTweenPosition.PlayForward();
    }
    #endregion
    #region Embeded classes & enums

    public enum BlockType
    {
        Profile = 0,
        Resources = 1,
        LeftShortcuts = 2,
        Shop = 3,
        AirlineManagement = 4,
        RightShortcuts = 5,
        Setting = 6,
        Clock = 7,
        Schedule_Map = 8
    }
    #endregion
}
