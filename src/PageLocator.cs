/*
 * Moves a current-page marker between page icons with a 0.2 second InOutSine tween. The next and
 * previous calls shift the index by one and tween the marker to that icon. DisplayPageIcons shows
 * the first pageCount icons, and Reset snaps the marker back to the first icon.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PageLocator : MonoBehaviour
{
    private const float MoveDuration = 0.2f;

    [SerializeField]
    private Transform _currentPageIcon;

    private int _currentPageIndex;

    [SerializeField]
    private List<Transform> _pageIcons;

    public void MoveToNextPage()
    {
        _currentPageIndex++;
        MoveToPosition();
    }

    public void MoveToPreviousPage()
    {
        _currentPageIndex--;
        MoveToPosition();
    }

    private void MoveToPosition()
    {
        // The tween starts from the marker's present position, so a call made mid-move continues
        // smoothly from where the marker is.
        DOTween.To(() => _currentPageIcon.position, delegate (Vector3 pos)
        {
            _currentPageIcon.position = pos;
        }, _pageIcons[_currentPageIndex].position, MoveDuration).SetEase(Ease.InOutSine);
    }

    public void DisplayPageIcons(int pageCount)
    {
        // A count larger than the number of icons changes nothing.
        if (pageCount <= _pageIcons.Count)
        {
            for (int i = 0; i < _pageIcons.Count; i++)
            {
                _pageIcons[i].gameObject.SetActive(i < pageCount);
            }
            // With a single page, both the one visible icon and the marker are hidden.
            if (pageCount == 1)
            {
                _pageIcons[0].gameObject.SetActive(value: false);
                _currentPageIcon.gameObject.SetActive(value: false);
            }
            else
            {
                _currentPageIcon.gameObject.SetActive(value: true);
            }
        }
    }

    public void Reset()
    {
        _currentPageIcon.position = _pageIcons[0].position;
        // The index is reset along with the position, so the next move starts counting from the
        // first page.
        _currentPageIndex = 0;
    }
}
