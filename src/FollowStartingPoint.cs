/*
 * Holds the ecrou on its starting point every frame until play begins, then hands it to 2D
 * physics; Reset restores the held state.
 */
using UnityEngine;

public class FollowStartingPoint : MonoBehaviour
{
    [SerializeField] private Transform startingPoint;
    [SerializeField] private Transform ecrou;
    [SerializeField] private TweenPosition tweenPosition;
    public bool gameStart;

    public void Update()
    {
        ecrou.transform.position = new Vector3(startingPoint.position.x, startingPoint.position.y, startingPoint.position.z);
    }

    public void StartGame(UIWidget playButtonParent)
    {
        // Ignores repeated presses once a run has started.
        if (gameStart) return;

        if (AudioManager.Instance != null)
        {
            EnableGameMaintenance.maintenanceTheme.SetParamValue("launch", 1f);   
        }
        tweenPosition.enabled = false;
        ecrou.GetComponent<Rigidbody2D>().simulated = true;
        // Disabling this component stops Update from pinning the ecrou to the starting point.
        enabled = false;
        playButtonParent.alpha = 0f;
        gameStart = true;
    }

    /// <summary>
    /// Resets decor items and re-enables the tween and pinning, so the next run starts held.
    /// </summary>
    public void Reset()
    {
        MaintenanceGameDecorItem.ResetAll();
        tweenPosition.enabled = true;
        ecrou.GetComponent<Rigidbody2D>().isKinematic = false;
        enabled = true;
        gameStart = false;
    }
}
