/*
 * Moves the camera down after the falling ecrou once it reaches the lower half of the screen,
 * stopping at a floor set by the aspect ratio. The gameplay explanation fades in on the first
 * follow and out at the floor. A static shake scales its strength with the number of objects
 * touched.
 */
using DG.Tweening;
using UnityEngine;

public class FollowEcrou : MonoBehaviour
{
    [SerializeField] private GameObject ecrou;
    [SerializeField] private GameObject explicationGameplay;

    /// <summary>
    /// The camera's parent, which the static shake moves; it is set by the last instance to wake.
    /// </summary>
    private static Transform Shaker;

    private Camera myCamera;
    public static bool isExplicationDisplayed = false;
    /// <summary>
    /// Tiers in ascending order of object count. Larger divisors weaken the shake: 1 object divides
    /// by 2.5, and 11 or more divide by 1.
    /// </summary>
    private static ShakeInfo[] shakeInfos = new[] { new ShakeInfo(1, 2.5f), new ShakeInfo(3, 1.6666666f),
                                                new ShakeInfo(5, 1.3157895f), new ShakeInfo(7, 1.1363636f),
                                                new ShakeInfo(9, 1.0416666f), new ShakeInfo(11, 1f) };

    private float moveSpeed = 3f;
    

    private float maxYPosition;

    void Awake()
    {
        Shaker = transform.parent;
        myCamera = GetComponent<Camera>();

        // Screens wider than 16:9 use a lower floor of -580; all others use -518.
        maxYPosition = (GetComponent<Camera>().aspect > 1.7777778f) ? -580f : -518f;
    }
    // Update is called once per frame
    void Update()
    {
        // Follows only while the ecrou is at or below mid-screen and the camera is still above its
        // floor.
        if (myCamera.WorldToScreenPoint(ecrou.transform.position).y <= Screen.height/2f &&
            transform.localPosition.y > maxYPosition)
        {
            // Each frame closes a deltaTime times 3 share of the vertical gap, e.g. 5% at 60 fps,
            // which eases the camera toward the ecrou.
            transform.position =
                new Vector3(transform.position.x, Mathf.Lerp(transform.position.y, ecrou.transform.position.y, Time.deltaTime * moveSpeed), transform.position.z);
            
            if(!isExplicationDisplayed)
            {
                explicationGameplay.GetComponent<TweenAlpha>().PlayForward();
                isExplicationDisplayed = true;
            }

            // Clamps the camera to the floor and hides the explanation once the floor is reached.
            if (this.transform.localPosition.y <= maxYPosition)
            {
                transform.localPosition = 
                    new Vector3(transform.localPosition.x, maxYPosition, transform.localPosition.z);

                if (isExplicationDisplayed)
                {
                    explicationGameplay.GetComponent<TweenAlpha>().PlayReverse();
                    isExplicationDisplayed = false;
                }
            }
        }
    }

    public static void ShakeCamera()
    {
       // For example, 6 objects touched picks the tier for 5 with divisor 1.3157895. That gives a
       // strength of 25/1.3157895 = 19 units down and a vibrato of 80/1.3157895 = 60.8, truncated
       // to 60.
       ShakeInfo info = GetShake(MaintenanceGameMaster.instance.objectsTouched);
       Shaker.DOShakePosition(.2f, Vector3.down * (ShakeInfo.DIRECTION_FORCE / info.Diviser), (int) (ShakeInfo.VIBRATO / info.Diviser),90, false);
    }

    /// <summary>
    /// Scans from the highest threshold down and returns the first tier the count reaches; below 1
    /// no tier matches and null is returned.
    /// </summary>
    private static ShakeInfo GetShake(int objCount)
    {
        for (int i = shakeInfos.Length - 1; i >= 0; i--)
        {
            if (shakeInfos[i].ObjectsNeeded <= objCount)
            {
                return shakeInfos[i];
            }
        }

        return null;
    }
}
