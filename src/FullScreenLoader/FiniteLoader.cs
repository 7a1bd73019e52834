/*
 * Progress-bar variant of the loader, driven through static members that forward to the single
 * instance registered in Start. Each member does nothing until an instance is registered.
 * StaticBeginLoading takes over from the infinite loader when that loader is showing.
 */
namespace FullScreenLoader
{
    using UnityEngine;

    public class FiniteLoader : BasicLoader
    {
        public UIGauge ProgressGauge;
        private static FiniteLoader instance;
        public static float ProgressValue
        {
            set
            {
                if (instance)
                {
                    // Takes a fraction: 0.456 fills the gauge to 45.6 and labels it "46 %".
                    instance.ProgressGauge.SetGaugeFill(value * 100f,
                                                        Mathf.RoundToInt(value * 100f) + " %");
                }
            }
        }

        protected override void Start()
        {
            base.Start();
            instance = this;
        }

        public static void StaticBeginLoading()
        {
            ProgressValue = 0f;
            
            // If a loader is already showing, the infinite one is killed, which clears the shared
            // flag, and this loader then appears at full opacity without a fade.
            if (IsLoading == true)
            {
                InfiniteLoader.StaticKillLoading();
                
                if (instance)
                {
                    instance.InstantStartLoading();
                }
            }
            else
            {
                if (instance)
                {
                    instance.BeginLoading("");
                }
            }
        }

        public static void StaticEndLoading(float delay = 0f)
        {
            if (instance)
            {
                instance.EndLoading(delay);
            }
        }
    }
}
