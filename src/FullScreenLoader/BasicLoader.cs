/*
 * Shows and hides a full-screen loading panel. BeginLoading fades the panel in and starts an
 * endless spin on the circle. EndLoading fades it out and stops the spin once the fade finishes,
 * and KillLoading resets everything at once. IsLoading is static, so every subclass shares one
 * flag, and BeginLoading refuses to start while any loader is active.
 */
namespace FullScreenLoader
{
    using DG.Tweening;
    using UnityEngine;

    public class BasicLoader : MonoBehaviour
    {
        public UIPanel LoaderPanel;
        public Transform CircleTransform;
        public UILabel LoadingText;

        /// <summary>
        /// Stays true through the fade-out until its completion callback runs, so a BeginLoading
        /// call during a fade-out does nothing.
        /// </summary>
        public static bool IsLoading;

        private Tween _alphaTween;

        /// <summary>
        /// Hides the panel at start so it stays invisible until a loading call shows it.
        /// </summary>
        protected virtual void Start()
        {
            LoaderPanel.alpha = 0f;
        }

        protected void BeginLoading(string optionalLoadingText = "")
        {
            if (IsLoading == true)
            {
                return;
            }

            IsLoading = true;

            _alphaTween = DOTween.To(() => LoaderPanel.alpha, (x) => LoaderPanel.alpha = x, 1f, 0.2f).SetEase(Ease.InOutQuad);
            // Adds -360 degrees about Z every 4 seconds at constant speed and loops forever (-1)
            // until it is killed through CircleTransform as the tween target.
            CircleTransform.DOLocalRotate(new Vector3(0f, 0f, -360f), 4f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1);
            SetLoadingTextIfNeeded(optionalLoadingText);
        }

        protected void SetLoadingTextIfNeeded(string optionalLoadingText)
        {
            if (!LoadingText)
            {
                return;
            }

            // The label is hidden when AMTools.IsNullEmpty reports the text empty, so a blank
            // label never shows.
            LoadingText.gameObject.SetActive(!AMTools.IsNullEmpty(optionalLoadingText));
            LoadingText.text = optionalLoadingText;
        }

        protected void EndLoading(float delay = 0f)
        {
            // The spin and the flag are cleared only in OnComplete, after delay plus 0.2 seconds;
            // e.g. delay 1 keeps IsLoading true for 1.2 seconds.
            DOTween.To(() => LoaderPanel.alpha, (x) => LoaderPanel.alpha = x, 0f, 0.2f).SetEase(Ease.InOutQuad).SetDelay(delay).OnComplete(() => { DOTween.Kill(CircleTransform); IsLoading = false; });
        }

        protected void KillLoading()
        {
            DOTween.Kill(CircleTransform);

            _alphaTween?.Kill();
                            
            LoaderPanel.alpha = 0f;
            IsLoading = false;
        }

        /// <summary>
        /// Skips the IsLoading guard and the fade, showing the panel at full opacity at once.
        /// </summary>
        protected void InstantStartLoading(string optionalLoadingText = "")
        {
            IsLoading = true;

            LoaderPanel.alpha = 1f;
            CircleTransform.DOLocalRotate(new Vector3(0f, 0f, -360f), 4f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1);
            SetLoadingTextIfNeeded(optionalLoadingText);
        }
    }
}
