/*
 * Turns a row or column of square widgets into a stepped scroll bar tied to a UISlider and a
 * UIScrollView. The chosen square grows by percentToGrow and the others shrink so the strip keeps
 * about the same length; the thumb slides to the chosen square, and a SpringPanel snaps the view
 * to the matching child of parent. Start wires slider and drag events, collects and prepares the
 * squares and lays them out. A choice comes from a click, the slider, Set or the end of a drag,
 * and isMoving blocks new choices for animationDuration seconds.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class UISquareScrollBar : MonoBehaviour
{
    /// <summary>
    /// Square that GrowSquare enlarges and that shrunk neighbours are placed around.
    /// </summary>
    private UIWidget currentSquareSelected;

    /// <summary>
    /// Strip extent: summed square sizes plus gaps along the axis, and the first square's size
    /// across it.
    /// </summary>
    private int totalWidthSize;
    private int totalHeightSize;

    /// <summary>
    /// Lock set while a choice animates; SquareChosen ignores input until WaitBeforeEndMoving
    /// clears it.
    /// </summary>
    private bool isMoving;
    /// <summary>
    /// Set from drag start until Snap; while it is set, SquareChosen only moves the thumb.
    /// </summary>
    private bool isDragging;

    /// <summary>
    /// Size of the first square; the layout assumes every square starts at this size.
    /// </summary>
    private int baseWidth = 0;
    private int baseHeight = 0;

    private int growWidth = 0;
    private int growHeight = 0;

    private int shrinkWidth = 0;
    private int shrinkHeight = 0;

    /// <summary>
    /// Index of the selected square, derived from the slider during drags and used by
    /// UpdateSquareAndSnap and Snap.
    /// </summary>
    private int currentStep;

    public UIScrollView scrollView;

    public UISlider slider;

    /// <summary>
    /// Snap reads its target from parent's children by currentStep, so their order must match
    /// squares.
    /// </summary>
    public GameObject parent;
    public GameObject squareParent;
    public GameObject thumb;

    public enum Mode
    {
        VERTICAL,
        HORIZONTAL
    };

    public Mode currentMode;

    public float startValue = 0f;

    /// <summary>
    /// Slider value of the last square, set in Start from startValue and interval.
    /// </summary>
    private float maxValue;

    public float interval;

    public Vector2 offsetSnap;

    /// <summary>
    /// Filled from squareParent, or assigned in the inspector when manageHisOwnChildren is false;
    /// at least two are needed, since ComputeSizeDatas reads the first and divides by Count - 1.
    /// </summary>
    public List<UIWidget> squares;

    public int offsetBetweenSquares;

    /// <summary>
    /// Entered in percent and divided by 100 in Start, so 20 means 20% larger.
    /// </summary>
    public Vector2 percentToGrow;

    public float animationDuration;

    public AnimationCurve animationCurve;

    public bool manageHisOwnChildren = true;

    public delegate void OnSquarePressed(int index);

    public OnSquarePressed SquarePressed = null;
    
    public void Start()
    {
        scrollView.onDragFinished += UpdateSquareAndSnap;
        scrollView.onDragStarted += DragStarted;

        EventDelegate.Add(slider.onChange, ScrollbarValueChanged);

        if (AMTools.IsHd)
        {
            offsetBetweenSquares *= 2;
            offsetSnap *= 2;
        }

        // Must run before GetChildren or InitChildrenData, whose size computation uses the
        // fraction.
        percentToGrow = percentToGrow/100;

        if (manageHisOwnChildren)
        {
            GetChildren();
        }
        else
        {
            InitChildrenData();
        }

        RepositionChildren();

        // For example, startValue 0, interval 0.25 and 5 squares give maxValue 1.
        maxValue = startValue + interval * (squares.Count - 1);
    }

    public void UpdateScrollBar()
    {
        ScrollbarValueChanged();
    }

    public void UpdateScrollBar(int index)
    {
        SquareChosen(squares[index], false);
    }

    private void DragStarted()
    {
        isDragging = true;
    }

    private void ScrollbarValueChanged()
    {
        // Maps the slider's fraction of its range to a square as fraction times Count, truncated:
        // with 5 squares over 0 to 1, a value of 0.5 gives 50 / 20 = 2.5, so step 2, and a value
        // of 1 gives 5, which the clamp turns into 4.
        currentStep = (int)((100.0f * (slider.value - startValue) / (maxValue - startValue)) / (100.0f / squares.Count));
        currentStep = Mathf.Clamp(currentStep, 0, squares.Count - 1);

        SquareChosen(squares[currentStep], false);
    }

    private void Snap()
    {
        if (currentMode == Mode.HORIZONTAL)
        {
            // The negated child position plus offsetSnap brings that child to the view's reference
            // point; scrollView must already have a SpringPanel attached, or this throws.
            scrollView.GetComponent<SpringPanel>().target.x = -parent.transform.GetChild(currentStep).localPosition.x + offsetSnap.x;
        }
        else
        {
            scrollView.GetComponent<SpringPanel>().target.y = -parent.transform.GetChild(currentStep).localPosition.y + offsetSnap.y;
        }
        scrollView.GetComponent<SpringPanel>().enabled = true;

        // Snap ends a drag, so the next choice animates fully again.
        isDragging = false;
    }

    private void GetChildren()
    {
        totalWidthSize = 0;
        totalHeightSize = 0;

        squares = new List<UIWidget>();

        foreach (Transform child in squareParent.transform)
        {
            squares.Add(child.GetComponent<UIWidget>());
            if (currentMode == Mode.HORIZONTAL)
            {
                totalWidthSize += child.GetComponent<UIWidget>().width;
            }
            else
            {
                totalHeightSize += child.GetComponent<UIWidget>().height;
            }

            PrepareChild(child);
        }

        ComputeSizeDatas();

        if (currentMode == Mode.HORIZONTAL)
        {
            // Gaps sit only between squares: five squares of 100 with a gap of 10 give 500 + 40 =
            // 540.
            totalWidthSize += offsetBetweenSquares * (squares.Count - 1);
        }
        else
        {
            totalHeightSize += offsetBetweenSquares * (squares.Count - 1);
        }
    }

    /// <summary>
    /// Same measurement as GetChildren, but for an inspector-assigned squares list.
    /// </summary>
    private void InitChildrenData()
    {
        totalWidthSize = 0;
        totalHeightSize = 0;

        for (int i = 0; i < squares.Count; i++)
        {
            if (currentMode == Mode.HORIZONTAL)
            {
                totalWidthSize += squares[i].GetComponent<UIWidget>().width;
            }
            else
            {
                totalHeightSize += squares[i].GetComponent<UIWidget>().height;
            }

            PrepareChild(squares[i].transform);
        }

        ComputeSizeDatas();

        if (currentMode == Mode.HORIZONTAL)
        {
            totalWidthSize += offsetBetweenSquares * (squares.Count - 1);
        }
        else
        {
            totalHeightSize += offsetBetweenSquares * (squares.Count - 1);
        }
    }

    private void PrepareChild(Transform child)
    {
        // NGUI sends clicks only to objects with a collider.
        if (child.GetComponent<BoxCollider>() == null)
        {
            child.gameObject.AddComponent<BoxCollider>();
        }
        child.GetComponent<UIWidget>().autoResizeBoxCollider = true;
        child.GetComponent<UIWidget>().ResizeCollider();

        if (child.GetComponent<TweenPosition>() == null)
        {
            child.gameObject.AddComponent<TweenPosition>();
        }
        child.GetComponent<TweenPosition>().enabled = false;

        if (child.GetComponent<TweenColor>() == null)
        {
            child.gameObject.AddComponent<TweenColor>();
        }
        child.GetComponent<TweenColor>().enabled = false;
        
        if (child.GetComponent<TweenWidth>() == null)
        {
            child.gameObject.AddComponent<TweenWidth>();
        }
        // From and to start at the current size; GrowSquare and ShrinkSquareAndReposition set the
        // real targets later.
        child.GetComponent<TweenWidth>().from = child.GetComponent<UIWidget>().width;
        child.GetComponent<TweenWidth>().to = child.GetComponent<UIWidget>().width;
        child.GetComponent<TweenWidth>().enabled = false;

        if (child.GetComponent<TweenHeight>() == null)
        {
            child.gameObject.AddComponent<TweenHeight>();
        }
        child.GetComponent<TweenHeight>().from = child.GetComponent<UIWidget>().height;
        child.GetComponent<TweenHeight>().to = child.GetComponent<UIWidget>().height;
        child.GetComponent<TweenHeight>().enabled = false;

        if (child.GetComponent<UIEventTrigger>() == null)
        {
            child.gameObject.AddComponent<UIEventTrigger>();
        }
        // Clicks notify SquarePressed, since notify defaults to true.
        EventDelegate.Add(child.GetComponent<UIEventTrigger>().onClick,()=> SquareChosen(child.GetComponent<UIWidget>()));
    }

    private void ComputeSizeDatas()
    {
        baseWidth = squares[0].width;
        baseHeight = squares[0].height;

        if (currentMode == Mode.HORIZONTAL)
        {
            totalHeightSize = baseHeight;
        }
        else
        {
            totalWidthSize = baseWidth;
        }

        // Truncated to int: a base of 100 with 0.2 gives 120.
        growWidth = baseWidth + (int)(baseWidth * percentToGrow.x);
        growHeight = baseHeight + (int)(baseHeight * percentToGrow.y);

        if (currentMode == Mode.HORIZONTAL)
        {
            // The other squares split what the grown square took, using integer division: 5
            // squares of 100 with grow 120 give (500 - 120) / 4 = 95 each.
            shrinkWidth = ((baseWidth * (squares.Count)) - growWidth) / (squares.Count - 1);
            shrinkHeight = baseHeight;
        }
        else
        {
            shrinkWidth = baseWidth;
            shrinkHeight = ((baseHeight * (squares.Count)) - growHeight) / (squares.Count - 1);
        }
    }

    private void RepositionChildren()
    {
        for (int i = 0; i < squares.Count; i++)
        {
            UIWidget square = squares[i];
            square.transform.localPosition = GetBasePosition(square);
        }
    }

    private Vector3 GetBasePosition(UIWidget square)
    {
        Vector3 finalPosition = Vector3.zero;
        // Position follows list order; a square outside the list gets index -1.
        int index = squares.IndexOf(square);

        if (currentMode == Mode.HORIZONTAL)
        {
            // Horizontal positions start at half the total width: with total 540, width 100 and
            // gap 10, index 0 sits at 270 + 50 = 320 and index 1 at 270 + 100 + 10 + 50 = 430.
            finalPosition.x = (totalWidthSize / 2f) + index * baseWidth + (index * offsetBetweenSquares) +  baseWidth / 2f;
        }
        else
        {
            // Vertical positions run downward: with total 540, height 100 and gap 10, index 0 sits
            // at 270 - 50 = 220 and index 1 at 110.
            finalPosition.y = (totalHeightSize / 2f) - (index*baseHeight) - (index * offsetBetweenSquares) - baseHeight / 2f;
        }

        return finalPosition;
    }

    private void SquareChosen(UIWidget square, bool notify = true)
    {
        if (isMoving)
        {
            return;
        }

        int index = squares.IndexOf(square);

        // During a drag the slider keeps calling this, and only the thumb follows; sizing and
        // snapping wait for UpdateSquareAndSnap.
        if (isDragging)
        {
            UpdateThumbPosition(square.transform.localPosition);
        }
        else
        {
            isMoving = true;
            currentSquareSelected = square;
            currentStep = index;

            // Each neighbour gets its distance from the chosen square, so
            // ShrinkSquareAndReposition can stack the neighbours outward.
            for (int i = index - 1; i >= 0; i--)
            {
                ShrinkSquareAndReposition(squares[i], true, index - i);
            }

            for (int i = index + 1; i < squares.Count; i++)
            {
                ShrinkSquareAndReposition(squares[i], false, i - index);
            }

            GrowSquare();

            Snap();
        }

        // Fires during drags too when notify is set.
        if (SquarePressed != null && notify)
        {
            SquarePressed(index);
        }

        // Started on every accepted call; it clears isMoving after animationDuration seconds.
        StartCoroutine(WaitBeforeEndMoving());
    }

    /// <summary>
    /// Runs when a drag ends: applies the step last derived from the slider, skips the isMoving
    /// check and always notifies.
    /// </summary>
    private void UpdateSquareAndSnap()
    {
        isMoving = true;
        currentSquareSelected = squares[currentStep];

        for (int i = currentStep - 1; i >= 0; i--)
        {
            ShrinkSquareAndReposition(squares[i], true, currentStep - i);
        }

        for (int i = currentStep + 1; i < squares.Count; i++)
        {
            ShrinkSquareAndReposition(squares[i], false, i - currentStep);
        }

        GrowSquare();

        Snap();

        if (SquarePressed != null)
        {
            SquarePressed(currentStep);
        }

        StartCoroutine(WaitBeforeEndMoving());
    }

    private void GrowSquare()
    {
        currentSquareSelected.GetComponent<TweenWidth>().from = currentSquareSelected.width;
        currentSquareSelected.GetComponent<TweenWidth>().to = growWidth;
        currentSquareSelected.GetComponent<TweenWidth>().animationCurve = animationCurve;
        currentSquareSelected.GetComponent<TweenWidth>().duration = animationDuration;

        currentSquareSelected.GetComponent<TweenHeight>().from = currentSquareSelected.height;
        currentSquareSelected.GetComponent<TweenHeight>().to = growHeight;
        currentSquareSelected.GetComponent<TweenHeight>().animationCurve = animationCurve;
        currentSquareSelected.GetComponent<TweenHeight>().duration = animationDuration;

        currentSquareSelected.GetComponent<TweenWidth>().ResetToBeginning();
        currentSquareSelected.GetComponent<TweenHeight>().ResetToBeginning();
        currentSquareSelected.GetComponent<TweenWidth>().PlayForward();
        currentSquareSelected.GetComponent<TweenHeight>().PlayForward();

        // The grown square returns to its base slot, and the thumb follows it there.
        Vector3 newPos = GetBasePosition(currentSquareSelected);

        currentSquareSelected.GetComponent<TweenPosition>().from = currentSquareSelected.transform.localPosition;
        currentSquareSelected.GetComponent<TweenPosition>().to = newPos;
        currentSquareSelected.GetComponent<TweenPosition>().animationCurve = animationCurve;
        currentSquareSelected.GetComponent<TweenPosition>().duration = animationDuration;
        currentSquareSelected.GetComponent<TweenPosition>().ResetToBeginning();
        currentSquareSelected.GetComponent<TweenPosition>().PlayForward();

        UpdateThumbPosition(newPos);
    }

    /// <summary>
    /// index is the distance from the selected square, and isAbove marks squares before it in the
    /// list.
    /// </summary>
    private void ShrinkSquareAndReposition(UIWidget square, bool isAbove, int index)
    {
        square.GetComponent<TweenWidth>().from = square.width;
        square.GetComponent<TweenWidth>().to = shrinkWidth;
        square.GetComponent<TweenWidth>().animationCurve = animationCurve;
        square.GetComponent<TweenWidth>().duration = animationDuration;

        square.GetComponent<TweenHeight>().from = square.height;
        square.GetComponent<TweenHeight>().to = shrinkHeight;
        square.GetComponent<TweenHeight>().animationCurve = animationCurve;
        square.GetComponent<TweenHeight>().duration = animationDuration;

        square.GetComponent<TweenWidth>().ResetToBeginning();
        square.GetComponent<TweenHeight>().ResetToBeginning();
        square.GetComponent<TweenWidth>().PlayForward();
        square.GetComponent<TweenHeight>().PlayForward();

        Vector3 newPos = square.transform.localPosition;

        Vector3 finalPos = GetBasePosition(currentSquareSelected);

        if (currentMode == Mode.HORIZONTAL)
        {
            if (!isAbove)
            {
                // Stacks the squares after the selection: half the grown size, one gap per step,
                // the shrunk squares in between, then half of this one. With the selection at 430,
                // grow 120, gap 10 and shrink 95, the first neighbour lands at 547.5, its edge 10
                // past the grown edge at 490.
                newPos.x = finalPos.x + growWidth / 2f + offsetBetweenSquares * index + shrinkWidth * (index - 1) + shrinkWidth / 2f;
            }
            else
            {
                newPos.x = finalPos.x - growWidth / 2f - offsetBetweenSquares * index - shrinkWidth * (index - 1) - shrinkWidth / 2f;
            }
        }
        else
        {
            // Vertically, earlier squares go up, so isAbove adds here, while it subtracts in the
            // horizontal case.
            if (isAbove)
            {
                newPos.y = finalPos.y + growHeight / 2f + offsetBetweenSquares * index + shrinkHeight * (index - 1) + shrinkHeight / 2f;
            }
            else
            {
                newPos.y = finalPos.y - growHeight / 2f - offsetBetweenSquares * index - shrinkHeight * (index - 1) - shrinkHeight / 2f;
            }
        }

        square.GetComponent<TweenPosition>().from = square.transform.localPosition;
        square.GetComponent<TweenPosition>().to = newPos;
        square.GetComponent<TweenPosition>().animationCurve = animationCurve;
        square.GetComponent<TweenPosition>().duration = animationDuration;
        square.GetComponent<TweenPosition>().ResetToBeginning();
        square.GetComponent<TweenPosition>().PlayForward();
    }

    private void UpdateThumbPosition(Vector3 target)
    {
        // Only the coordinate along the mode's axis changes; thumb needs a TweenPosition.
        thumb.GetComponent<TweenPosition>().from = thumb.transform.localPosition;
        if (currentMode == Mode.HORIZONTAL)
        {
            thumb.GetComponent<TweenPosition>().to = new Vector3(target.x, thumb.transform.localPosition.y, thumb.transform.localPosition.z);
        }
        else
        {
            thumb.GetComponent<TweenPosition>().to = new Vector3(thumb.transform.localPosition.x, target.y, thumb.transform.localPosition.z);
        }
        thumb.GetComponent<TweenPosition>().animationCurve = animationCurve;
        thumb.GetComponent<TweenPosition>().duration = animationDuration;
        thumb.GetComponent<TweenPosition>().ResetToBeginning();
        thumb.GetComponent<TweenPosition>().PlayForward();
    }

    private IEnumerator WaitBeforeEndMoving()
    {
        yield return new WaitForSeconds(animationDuration);

        isMoving = false;
    }

    /// <summary>
    /// Selects by index from outside; with notify false the selection changes without calling
    /// SquarePressed.
    /// </summary>
    public void Set(int index, bool notify = true)
    {
        SquareChosen(squares[index],notify);
    }
}
