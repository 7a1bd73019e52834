/*
 * Shows or hides each route line child according to the scroll view's vertical position. The check
 * runs every fixed step while dragging and on each momentum move. Handlers attach on enable and
 * detach on disable.
 */
using UnityEngine;

public class MapProfileManager : MonoBehaviour
{
    [SerializeField] private UIScrollView _myCompanyScrollview;
    [SerializeField] private LinesHandler _linesHandler;

    [SerializeField] private int MaxYPosition = 265;
    [SerializeField] private int MinYPosition = -125;

    private bool _isDragging;
    private bool _isActive;

    private void OnEnable()
    {
        _myCompanyScrollview.onDragStarted += DragStarted;
        _myCompanyScrollview.onDragFinished += DragFinished;
        _myCompanyScrollview.onMomentumMove += CheckPosition;
    }

    private void DragStarted()
    {
        _isDragging = true;
    }
    private void DragFinished()
    {
        _isDragging = false;
    }

    private void FixedUpdate()
    {
        if(!_isDragging)
            return;
        
        CheckPosition();
    }

    private void CheckPosition()
    {
        if (_linesHandler.transform.childCount <= 0)
            return;

        var currentPos = _myCompanyScrollview.transform.localPosition.y;

        for (int i = 0; i < _linesHandler.transform.childCount; i++)
        {
            var line = _linesHandler.transform.GetChild(i).gameObject;
            
            // With the defaults 265 and -125: at 300 lines hide, at 100 they show, and at -200 the
            // second branch shows them, then the third hides them. At exactly 265 the first two
            // branches change nothing.
            if (currentPos > MaxYPosition && line.activeSelf)
            {
                line.SetActive(false);
            }
            else if (currentPos < MaxYPosition && line.activeSelf == false)
            {
                line.SetActive(true);
            }

            if (currentPos < MinYPosition && line.activeSelf)
            {
                line.SetActive(false);
            }
        }
    }

    private void OnDisable()
    {
        _myCompanyScrollview.onDragStarted -= DragStarted;
        _myCompanyScrollview.onDragFinished -= DragFinished;
        _myCompanyScrollview.onMomentumMove -= CheckPosition;
    }
}
