/*
 * A checkable report option: Init copies the option's label and name, and each Check call flips
 * isChecked and shows or hides the check sprite.
 */
using UnityEngine;
using Options = APIJSON.AIRLINE.Options;

public class ReportReason : MonoBehaviour
{
    [SerializeField] UILabel label;
    [SerializeField] UISprite checkedSprite;
    private string name;
    public bool isChecked { get; private set; }

    public void Init(APIJSON.AIRLINE.Options options)
    {
        label.text = options.label;
        name = options.name;
    }

    public void Check()
    {
        isChecked = !isChecked;
        checkedSprite.gameObject.SetActive(isChecked);
    }
}
