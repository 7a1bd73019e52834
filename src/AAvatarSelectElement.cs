/*
 * Runs an avatar carousel for a tutorial step: Init sorts the list and centers a random avatar,
 * AvatarNext and AvatarPrev shift the scroll view by one slot, and SelectCenterAvatar marks the
 * child nearest the panel center as centered, highlighting it and dimming the rest. Subclasses
 * read the result through avatarID and changedAvatar.
 */
using DG.Tweening;
using UnityEngine;

public abstract class AAvatarSelectElement : ATutoElement
{
    [SerializeField]
    private UIWrapContent avatarList;

    [SerializeField]
    private UIScrollView scrollView;

    [SerializeField]
    private UICenterOnChild centerOnChild;
    private int currentChild;

    protected bool changedAvatar = false;

    protected int avatarID
    {
        // Needs a centered object that carries an IntBinding.
        get { return centerOnChild.centeredObject.GetComponent<IntBinding>().IntToPass; }
    }

    public override void Init()
    {
        base.Init();
        avatarList.SortAlphabetically();

        DOTween.Init();

        StartCoroutine(JumpRandomAvatar());
    }

    /// <summary>
    /// Goes to the next avatar
    /// </summary>
    public void AvatarNext()
    {
        // A running spring would keep pulling the panel while the fixed step is applied.
        if (scrollView.GetComponent<SpringPanel>() != null)
        {
            scrollView.GetComponent<SpringPanel>().enabled = false;
        }
        // One slot is 220 units on HD screens and 110 otherwise.
        scrollView.MoveRelative(Vector3.left * (AMTools.IsHd ? 220 : 110));

        SelectCenterAvatar();
    }

    /// <summary>
    /// Goes to the previous avatar
    /// </summary>
    public void AvatarPrev()
    {
        if (scrollView.GetComponent<SpringPanel>() != null) {
            scrollView.GetComponent<SpringPanel>().enabled = false;
        }
        scrollView.MoveRelative(Vector3.right * (AMTools.IsHd ? 220 : 110));
        
        SelectCenterAvatar();
    }

    public System.Collections.IEnumerator JumpRandomAvatar()
    {
        int startIndex = Random.Range(0, avatarList.transform.childCount);
        
        yield return null;
        yield return null;

        UICenterOnChild centerOnChild = avatarList.GetComponent<UICenterOnChild>();
        // A strong spring makes the first jump nearly instant; two frames later it drops back to
        // 3.
        centerOnChild.springStrength = 100;

        centerOnChild.CenterOn(avatarList.transform.GetChild(startIndex));
        
        yield return null;
        yield return null;

        centerOnChild.springStrength = 3;
    }

    public void SelectCenterAvatar()
    {
        // Store the smallest distance
        float shortestDistance = float.MaxValue;

        // Steps to get the closest object :
        // - Get the position of the scrollview (distance) : scrollView.position
        // - Position of one element relative to 0 : object.position
        for (int i = 0; i < avatarList.transform.childCount; i++)
        {
            // Adding the view's offset to the child's local x gives the child's distance from
            // center: with the view at -220 and children at 0, 220 and 440, the distances are 220,
            // 0 and 220, so child 1 wins; ties keep the earlier child because the test is strict.
            UISprite avatar = avatarList.transform.GetChild(i).GetComponent<UISprite>();
            float rawDistance = Mathf.Abs(scrollView.transform.localPosition.x + avatar.transform.localPosition.x);

            // A closer element has been found
            if (shortestDistance > rawDistance)
            {
                shortestDistance = rawDistance;
                currentChild = i;
            }
        }

        if (centerOnChild.centeredObject != avatarList.transform.GetChild(currentChild).gameObject)
        {
            centerOnChild.centeredObject = avatarList.transform.GetChild(currentChild).gameObject;
        }

        for (int i = 0; i < avatarList.transform.childCount; i++)
        {
            UISprite uiSprite = avatarList.transform.GetChild(i).GetComponent<UISprite>();
            if (i == currentChild)
            {
                // Tweens run 0.2 s: the centered avatar goes to alpha 1 and width 200 or 100, and
                // the others go to 0.6 and 160 or 80.
                DOTween.To(() => uiSprite.alpha, x => uiSprite.alpha = x, 1, 0.2f);
                DOTween.To(() => uiSprite.width, x => uiSprite.width = (int)x, AMTools.IsHd ? 200f : 100f, 0.2f);
            }
            else
            {
                DOTween.To(() => uiSprite.alpha, x => uiSprite.alpha = x, 0.6f, 0.2f);
                DOTween.To(() => uiSprite.width, x => uiSprite.width = (int)x, AMTools.IsHd ? 160f : 80f, 0.2f);
            }
        }

        changedAvatar = true;
    }

}
