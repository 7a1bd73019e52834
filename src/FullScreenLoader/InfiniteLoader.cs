/*
 * Loader with optional text and no progress bar, controlled through static wrappers that forward
 * to the instance registered in Start. Each wrapper does nothing while no instance is registered
 * or the registered object has been destroyed.
 */
namespace FullScreenLoader
{
    using UnityEngine;

    public class InfiniteLoader : BasicLoader
    {
        private static InfiniteLoader instance;
        
        protected override void Start()
        {
            base.Start();
            instance = this;
        }

        public static void StaticKillLoading()
        {
            if (instance)
            {
                instance.KillLoading();
            }
        }

        public static void StaticBeginLoading(string optionalLoadingText = "")
        {
            if (instance)
            {
                instance.BeginLoading(optionalLoadingText);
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
