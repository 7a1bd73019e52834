/*
 * Shows one group of UI objects at a time by matching a chosen state against a serialized list of
 * object and state pairs. It hides every other non-null entry and remembers the entry that
 * matched.
 */
using UnityEngine;
using System;

public class UIStateSwitcher : MonoBehaviour
{
    public enum State
    {
        Normal,
        Active,
        Locked,
        Detail,
        State01,
        State03,
        Default, Low, OctasSkinFirstState, ThirdState
    }

    [SerializeField]
    private UIObjectWithState[] _stateObjects;
    private UIObjectWithState _currentStateObject = null;

    public State CurrentState
    {
        // Returns Normal when the last SetState matched nothing or SetState was never called.
        get
        {
            if (this._currentStateObject != null)
            {
                return this._currentStateObject.state;
            }
            return State.Normal;
        }
    }

    public void SetState(State state)
    {
        bool isStateFound = false;
        foreach (UIObjectWithState uiObject in this._stateObjects)
        {
            if (uiObject != null)
            {
                // If several entries share the state, all of them are shown and the last one in
                // the array becomes current.
                if (state == uiObject.state)
                {
                    uiObject.gameObject.SetActive(true);
                    isStateFound = true;
                    this._currentStateObject = uiObject;
                }
                else
                {
                    uiObject.gameObject.SetActive(false);
                }
            }
        }

        // With no match, every non-null entry has been hidden, and clearing the current entry
        // makes CurrentState report Normal.
        if (isStateFound == false)
        {
            this._currentStateObject = null;
        }
    }

    [Serializable]
    private class UIObjectWithState
    {
        public GameObject gameObject;
        public UIStateSwitcher.State state;
    }
}
