/*
 * Places a collectible piston when Init runs, or hides it when the current game config's piston
 * value is below 1. Otherwise it moves to a random local x between the two bounds and becomes
 * active. The first trigger contact from a collider named "Ecrou" reports it to the game master
 * and hides it.
 */
using UnityEngine;

public class PistonHandler : MonoBehaviour
{
    public float minXPosition;
    public float maxXPosition;
    /// <summary>
    /// Cleared in Init, so each placement can report only once.
    /// </summary>
    bool alreadyTouched;
    
    public void Init()
    {
        if(GameMaintanceAnimationHandler.PlayResult.resume.gameConfig.piston < 1)
        {
            gameObject.SetActive(false);
            return;
        }

        float randomXPosition = Random.Range(minXPosition, maxXPosition);
        Vector3 pos = transform.localPosition;
        pos.x = randomXPosition;

        transform.localPosition = pos;

        gameObject.SetActive(true);
        alreadyTouched = false;
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.name == "Ecrou")
        {
            if (!alreadyTouched)
            {
                MaintenanceGameMaster.AddPiston();
                gameObject.SetActive(false);

                alreadyTouched = true;
            }
        }
    }
}
