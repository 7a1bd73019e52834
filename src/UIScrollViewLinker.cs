/*
 * Keeps two NGUI scroll views in step. The view where a drag starts becomes the leader, and each
 * frame the other view copies its local position and matching clip offset until a view stops
 * moving. Nothing is linked if either reference is missing at Start.
 */
using UnityEngine;

public class UIScrollViewLinker : MonoBehaviour
{
    public UIScrollView FirstScrollView, SecondScrollView;
    private bool _firstScrollViewDragging, _secondScrollViewDragging;
        
    // Use this for initialization
    void Start()
    {
        if (FirstScrollView == null || SecondScrollView == null)
        {
            return;
        }
    
        FirstScrollView.onDragStarted += DragStartedFromFirstScrollView;
        SecondScrollView.onDragStarted += DragStartedFromSecondScrollView;
        // Either view stopping ends the link for both, so momentum after release keeps being
        // mirrored until then.
        FirstScrollView.onStoppedMoving += DragEnded;
        SecondScrollView.onStoppedMoving += DragEnded;
    }

    private void DragStartedFromFirstScrollView()
    {
        // Starting a drag in one view clears the other view's flag, so only one view leads at a
        // time.
        _firstScrollViewDragging = true;
        _secondScrollViewDragging = false;
    }

    private void DragStartedFromSecondScrollView()
    {
        _firstScrollViewDragging = false;
        _secondScrollViewDragging = true;
    }

    private void DragEnded()
    {
        _firstScrollViewDragging = false;
        _secondScrollViewDragging = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (_firstScrollViewDragging && !_secondScrollViewDragging)
        {
            // Negating the position as the clip offset keeps the visible area fixed while the
            // content moves; for example, a leader at (0,-120) gives a clip offset of (0,120).
            SecondScrollView.panel.clipOffset = -FirstScrollView.transform.localPosition;
            SecondScrollView.transform.localPosition = FirstScrollView.transform.localPosition;
            return;
        }
    
        if (_secondScrollViewDragging && !_firstScrollViewDragging)
        {
            FirstScrollView.panel.clipOffset = -SecondScrollView.transform.localPosition;
            FirstScrollView.transform.localPosition = SecondScrollView.transform.localPosition;
        }
    }
}
