/*
 * Shows one badge: loads its picture from the web into the texture, shows the selection marker
 * only when selected, and, given a scroll view, lets dragging the badge scroll it.
 */
using APIJSON.AIRLINE;
using Helper;
using UnityEngine;

public class BadgeElement : MonoBehaviour
{
    [SerializeField] private UISprite _selectedSprite;
    [SerializeField] private UITexture _texture;
    [SerializeField] private UIDragScrollView _dragScrollView;
    public void Init(Badge badge, bool isSelected, UIScrollView scrollView = null)
    {
        WebTextureHelper.Instantiate(badge.picture, _texture).Load();
        _selectedSprite.gameObject.SetActive(isSelected);

        if (scrollView != null)
        {
            _dragScrollView.scrollView = scrollView;
        }
    }
}
