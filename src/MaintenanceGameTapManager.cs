/*
 * Listens for UI clicks and, once the maintenance game has started, casts a 2D ray through the
 * click and disables each hit item tagged as removable. While the explanation overlay is shown,
 * each such hit also fades that overlay out and plays smoke at the item. The handler is attached
 * in Start and detached in OnDestroy.
 */
using UnityEngine;

public class MaintenanceGameTapManager : MonoBehaviour
{
    private RaycastHit2D[] rays;
    [SerializeField]
    private GameObject explicationGameplay;
    public ParticleSystem SmokeFX;

    public void Start()
    {
        UICamera.onClick += OnMaintenanceClick;
    }

    private void OnMaintenanceClick(GameObject go)
    {
            // Clicks are ignored if no FollowStartingPoint exists or its game has not started.
            FollowStartingPoint followStartingPoint = FindObjectOfType<FollowStartingPoint>();
            if (followStartingPoint != null && followStartingPoint.gameStart)
            {
                // All hits along the ray are collected, so several stacked tagged items are
                // removed by one click.
                rays = Physics2D.GetRayIntersectionAll(UICamera.currentRay, Mathf.Infinity);

                for (int j = 0; j < rays.Length; j++)
                {
                    if (rays[j].collider.CompareTag("RemoveableItemBob"))
                    {
                        if (FollowEcrou.isExplicationDisplayed)
                        {
                            explicationGameplay.GetComponent<TweenAlpha>().PlayReverse();

                            SmokeFX.transform.position = rays[j].collider.transform.position;
                            Vector3 tmp = SmokeFX.transform.localPosition;
                            // Only the local depth is overridden after copying the item's world
                            // position.
                            tmp.z = -10f;
                            SmokeFX.transform.localPosition = tmp;
                            SmokeFX.Play();
                            
                        }
                        // The tagged collider's parent must carry a MaintenanceGameDecorItem.
                        rays[j].collider.transform.parent.GetComponent<MaintenanceGameDecorItem>().Disable();
                    }
                }
            }
    }

    private void OnDestroy()
    {
        // Without this, the static event would keep calling into a destroyed component.
        UICamera.onClick -= OnMaintenanceClick;
    }

    void Update()
    {

    }
}
