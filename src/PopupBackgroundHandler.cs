/*
 * Fades a popup background in or out over 0.3 seconds and loads its illustration. It first loads a
 * texture from Resources, then, when AMTools.IsHd is set, a replacement from the texturehd asset
 * bundle once bundles are ready. The last requested url is remembered so the same illustration is
 * not reloaded, and "none" clears the texture.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using AssetBundles;

public class PopupBackgroundHandler : MonoBehaviour
{
    private const string NoBackground = "none";

    public UITexture BackgroundIllustrationUITexture;
    public UIWidget RootWidget;
    public AnimationCurve FadeAnimationCurve;

    public static PopupBackgroundHandler instance;

    private DG.Tweening.Tween FadeTween;
    private string _currentBackgroundIllustrationName;
    private bool _anchorUpdated = false;

    private void Awake()
    {
        instance = this;
    }

    public void FadeIn(string url)
    {
        //Kill existing tween
        if (FadeTween != null && FadeTween.IsPlaying())
        {
            FadeTween.Kill();
        }
        // Each fade starts from the current alpha, so a fade-out that is interrupted by a fade-in
        // carries on from the alpha it had reached.
        FadeTween = DOTween.To(() => RootWidget.alpha, x => RootWidget.alpha = x, 1f, .3f).SetEase(FadeAnimationCurve);

        // A null or empty url loads nothing and leaves the current illustration and its name
        // unchanged.
        if (url != _currentBackgroundIllustrationName && !string.IsNullOrEmpty(url) && url !=  NoBackground)
        {
            StartCoroutine(LoadIllustration(url));
            _currentBackgroundIllustrationName = url;
        }
        if (url == NoBackground)
        {
            BackgroundIllustrationUITexture.mainTexture = null;
            _currentBackgroundIllustrationName = NoBackground;
        }
    }

    public void FadeOut()
    {
        //Kill existing tween
        if (FadeTween != null && FadeTween.IsPlaying())
        {
            FadeTween.Kill();
        }
        FadeTween = DOTween.To(() => RootWidget.alpha, x => RootWidget.alpha = x, 0f, .3f).SetEase(FadeAnimationCurve);
    }

    private IEnumerator LoadIllustration(string url)
    {
        yield return StartCoroutine(LoadLocal(url));

        if (AMTools.IsHd)
        {
            // Yielding a plain value waits one frame, so this checks once per frame until the
            // bundles are initialized.
            while (!LoadingScreen.BundleInitialized)
            {
                yield return false;
            }

            // Only the last path segment names the bundle asset, so "Popups/Bg/forest" loads
            // "forest".
            string[] urlSplit = url.Split(new[] { '/' });
            string path = urlSplit[urlSplit.Length - 1];

            var textAsset = AssetBundleManager.LoadAssetAsync("texturehd", new AssetData(path, typeof(Texture).Name));

            yield return textAsset;

            var texture = textAsset.GetAsset<Texture>();

            if (texture != null)
            {
                BackgroundIllustrationUITexture.mainTexture = texture;
                // _anchorUpdated is shared with LoadLocal, so anchors are reset only the first
                // time any texture is set.
                if (!_anchorUpdated)
                {
                    BackgroundIllustrationUITexture.ResetAndUpdateAnchors();
                    _anchorUpdated = true;
                }
            }
        }
    }

    private IEnumerator LoadLocal(string url)
    {
        var textureRequest = Resources.LoadAsync(url, typeof(Texture));

        yield return textureRequest;

        BackgroundIllustrationUITexture.mainTexture = textureRequest.asset as Texture;
        if (!_anchorUpdated)
        {
            BackgroundIllustrationUITexture.ResetAndUpdateAnchors();
            _anchorUpdated = true;
        }
    }
}
