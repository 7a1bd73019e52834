/*
 * A row label cell that shows one text with an optional background and can hide itself.
 */
using UnityEngine;

public class AccountBookLeftElement : MonoBehaviour
{
    public UILabel label;
    public GameObject background;

    public void Init(string value, bool showBackground)
    {
        label.text = value;
        background.SetActive(showBackground);
    }

    public void Show (bool show)
    {
        gameObject.SetActive(show);
    }
}
