/*
 * Keeps an enabled flag in step with the GameObject's active state, readable through Active.
 */
using UnityEngine;

public class AMCoinsHandler : MonoBehaviour
{
    private bool _enabled;

    public bool Active
    {
        get
        {
            return this._enabled;
        }
    }

    public void Enable(bool enable)
    {
        this._enabled = enable;
        this.gameObject.SetActive(enable);
    }
}
