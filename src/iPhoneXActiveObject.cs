/*
 * Keeps its GameObject active at start only on a 2436 by 1125 screen.
 */
using UnityEngine;

public class iPhoneXActiveObject : MonoBehaviour
{
	private void Start()
    {
        if (iPhoneXLayoutHandler.IsiPhoneX)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }    
}
