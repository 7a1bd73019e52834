using UnityEngine;

// A sort button of the old list popups (aircraft list, lines list): its click announces its order (e.g. "nameAsc").
public class Sort : MonoBehaviour
{
    public delegate void OrderClickedHandler(string sortMode);
    public static event OrderClickedHandler OnOrderClicked;

    [SerializeField] private string sortMode;

    private void OnClick()
    {
        if (OnOrderClicked != null) OnOrderClicked(sortMode);
    }
}
