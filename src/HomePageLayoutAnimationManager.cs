/*
 * Holds the home page block animations and, through two coroutines, slides out or back in every
 * block whose CurrentBlockType appears in a given list. Each coroutine first waits one frame at a
 * time while the static Initialized flag is false. It then walks HomePageBlockAnimations and calls
 * FadeOut or FadeIn on the matching blocks.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class HomePageLayoutAnimationManager : MonoBehaviour
{
    #region Fields
    public HomePageBlockAnimation[] HomePageBlockAnimations;
    
    private static bool Initialized = true;
    #endregion

    #region Unity Lifecycle

    void Start()
    {

    }

    #endregion

    [System.Obsolete] public void FadeOutAll() { }
    [System.Obsolete] public void FadeInAll() { }

    [System.Obsolete]
    public void FadeOutWithExclude(params HomePageBlockAnimation.BlockType[] exclude)
    {
    }

    [System.Obsolete]
    public void FadeInWithExclude(params HomePageBlockAnimation.BlockType[] exclude)
    {
    }

    [System.Obsolete] public void FadeInUnique(HomePageBlockAnimation.BlockType blockTypeToFadeIn) { }
    [System.Obsolete] public void FadeOutUnique(HomePageBlockAnimation.BlockType blockTypeToFadeOut) { }
    [System.Obsolete] public void FadeOutArray(params HomePageBlockAnimation.BlockType[] blockTypesToFadeOut) { }
    [System.Obsolete] public void FadeInArray(params HomePageBlockAnimation.BlockType[] blockTypesToFadeIn) { }

    IEnumerator FadeOutArrayRoutine(params HomePageBlockAnimation.BlockType[] blockTypesToFadeOut)
    {
        // This loop polls once per frame; it doesn't wait for an event.
        while (!Initialized)
            yield return null;

        foreach (HomePageBlockAnimation block in HomePageBlockAnimations)
        {
            // Blocks are matched by type, so several blocks that share a BlockType all animate
            // together. An empty list animates none of them.
            if (blockTypesToFadeOut.Contains(block.CurrentBlockType))
                block.FadeOut();
        }
    }

    IEnumerator FadeInArrayRoutine(params HomePageBlockAnimation.BlockType[] blockTypesToFadeIn)
    {
        while (!Initialized)
            yield return null;

        foreach (HomePageBlockAnimation block in HomePageBlockAnimations)
        {
            if (blockTypesToFadeIn.Contains(block.CurrentBlockType))
                block.FadeIn();
        }
    }
    #region Public methods

    #endregion

    #region Private methods

    #endregion

}
