/*
 * Component that carries one public int value, IntToPass, and nothing else.
 */
using UnityEngine;

public class IntBinding : MonoBehaviour {

    public int IntToPass;
}
