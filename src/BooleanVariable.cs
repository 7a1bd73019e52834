/*
 * Wraps one boolean in a shareable asset created from the Scriptables menu.
 */
using UnityEngine;

[CreateAssetMenu(menuName="Scriptables/BoolVariable")]
public class BooleanVariable : ScriptableObject
{
    public bool Value;
}
