/*
 * Setting Enabled stores the flag and shows or hides the AMCoin object, which must be assigned
 * first.
 */
using System;
using UnityEngine;

[Serializable]
public class BobAMCoinBonus
{
    private bool m_enabled;
    
    public GameObject AMCoin;

    public bool Enabled
    {
        get => m_enabled;
        set
        {
            m_enabled = value;

            if (value)
            {
                AMCoin.SetActive(true);
            }
            else
            {
                AMCoin.SetActive(false);
            }
        }
    }
}
