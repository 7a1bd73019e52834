/*
 * Serializable wrapper around an NGUI button, its sprite, extra widgets and collider, adding click
 * events and a disabled look. Disable saves the gradient colors and widget alphas, and Enable
 * restores them. The enabled flag makes both calls idempotent, so a second Disable can't overwrite
 * the saved values with the disabled ones.
 */
namespace Helper
{
    using UnityEngine;

    [System.Serializable]
	public class Button
	{
        public UIButton uiButton;
        public UISprite mainUISprite;
        public UIWidget[] widgets;
        public Collider collider;
        public UISpriteStyleApplier StyleApplier;
        
        private bool enabled = true;

		private Color topGradientEnabledSave;
		private Color botGradientEnabledSave;

		/// <summary>
		/// Holds one saved alpha per entry in widgets; it is allocated on the first Disable and
		/// reused after that.
		/// </summary>
		private float[] _alphaSave;

        private static readonly Color TOP_DISABLED_COLOR = new Color32(255, 255, 255, 255);
        private static readonly Color BOT_DISABLED_COLOR = new Color32(231, 231, 231, 255);


        /*
     * Register a new event to the current button.
     * Those will fire as soon as the button is clicked.
     */
        public void AddEvent(EventDelegate.Callback callback)
		{
			EventDelegate.Add(uiButton.onClick, callback);
		}

        public void ClearAllEvents()
		{
			uiButton.onClick.Clear();
		}

		public void Disable()
		{
			if (enabled)
			{
                topGradientEnabledSave = mainUISprite.gradientTop;
				botGradientEnabledSave = mainUISprite.gradientBottom;

        collider.enabled = false;

		mainUISprite.gradientTop = TOP_DISABLED_COLOR;
		mainUISprite.gradientBottom = BOT_DISABLED_COLOR;

				if (_alphaSave == null)
				{
					_alphaSave = new float[widgets.Length];
				}

				for (int i = 0; i < widgets.Length; i++)
				{
					_alphaSave[i] = widgets[i].alpha;
					// Disabled widgets are drawn at half opacity; e.g. a widget at 0.8 becomes 0.5
					// and returns to 0.8 on Enable.
					widgets[i].alpha = 0.5f;
				}

				enabled = false;
			}
		}

		public void Enable()
		{
			if (!enabled)
			{
				collider.enabled = true;

				mainUISprite.gradientTop = topGradientEnabledSave;
				mainUISprite.gradientBottom = botGradientEnabledSave;

				if (_alphaSave == null)
				{
					_alphaSave = new float[widgets.Length];
					for (int i = 0; i < widgets.Length; i++)
					{
						_alphaSave[i] = 0.5f;
					}
				}

				for (int i = 0; i < widgets.Length; i++)
				{
					widgets[i].alpha = _alphaSave[i];
				}
			}

			enabled = true;
		}

		public void Hide()
		{
			uiButton.gameObject.SetActive(false);
		}

		public void Show()
		{
			uiButton.gameObject.SetActive(true);
		}
	}
}
