/*
 * Lets the player remove one obstacle per game by clicking. Init resets the count and subscribes
 * to UI camera clicks; the first click that hits a removable collider while the game runs disables
 * that obstacle and hides the tip panel.
 */
using UnityEngine;

public class BobDestroyObstacleManager : MonoBehaviour
{
    private const int DestroyObjectLimit = 1;
    private const string RemoveableTag = "RemoveableItemBob";

    [SerializeField] private BooleanVariable _gameIsStarted;
    [SerializeField] private BobGameUIManager _uiManager;

    private RaycastHit2D[] rays;
    private int _destroyCount;

    public void Init()
    {
        _destroyCount = 0;
        // Unsubscribing first keeps repeated Init calls from adding the handler twice.
        UICamera.onClick -= OnCameraClick;
        UICamera.onClick += OnCameraClick;
    }

    public void Stop()
    {
        UICamera.onClick -= OnCameraClick;
    }

    void OnDestroy()
    {
        UICamera.onClick -= OnCameraClick;
    }

    private void OnCameraClick(GameObject o)
    {
        if (_gameIsStarted.Value && _destroyCount == 0)
        {
            rays = Physics2D.GetRayIntersectionAll(UICamera.currentRay, Mathf.Infinity);
            for (int i = 0; i < rays.Length; i++)
            {
                // Only the first removable hit in the ray results is used, and the tagged
                // collider's parent carries the ObstacleHandler.
                if (rays[i].collider.CompareTag(RemoveableTag))
                {
                    rays[i].collider.transform.parent.GetComponent<ObstacleHandler>().Disable();
                    _uiManager.ShowTipPanel(false);
                    _destroyCount++;
                    return;
                }
            }
        }
    }
}
