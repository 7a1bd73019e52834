// Stand-in for I2 Localization (Inter Illusion): the Localize component shows its term on the NGUI label beside it.
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        string term;

        public string Term { get => term; set => SetTerm(value); }

        public void SetTerm(string primary)
        {
            term = primary;
            OnLocalize();
        }

        void OnEnable()
        {
            LocalizationManager.OnLocalizeEvent += OnLocalize;
            OnLocalize();
        }

        void OnDisable() => LocalizationManager.OnLocalizeEvent -= OnLocalize;

        /// <summary>Writes the term's translation (the term itself here) to the label; a Localize without a term leaves the label alone.</summary>
        void OnLocalize()
        {
            if (string.IsNullOrEmpty(term)) return;
            var label = GetComponent<UILabel>();
            if (label != null) label.text = LocalizationManager.GetTermTranslation(term);
        }
    }
}
