/*
 * Hides its GameObject each time it is enabled unless API_AM_Info.IsSpeed is true.
 */
using UnityEngine;

public class TycoonMode : MonoBehaviour
{
    //INITIALIZATION METHODS////////////////////////////////////////////////////

    private void OnEnable()
    {
        if (!API_AM_Info.IsSpeed)
        {
            gameObject.SetActive(false);
        }
    }
}
