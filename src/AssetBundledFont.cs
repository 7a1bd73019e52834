/*
 * Waits one frame at a time until RefAtlasFont reports all atlas fonts loaded. It then sets this
 * object's UILabel font to the font found for font_slug.
 */
using System.Collections;
using UnityEngine;

public class AssetBundledFont : MonoBehaviour
{
    public string font_slug;

    IEnumerator AwakeRoutine()
    {
        while (!RefAtlasFont.isAllAtlasLoaded)
        {
            yield return null;
        }

        GetComponent<UILabel>().bitmapFont = MainRouter.FindFontWithSlug(font_slug);
        yield break;
    }

    void Awake()
    {
        StartCoroutine(AwakeRoutine());
    }
}
