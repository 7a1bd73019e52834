/*
 * Component that carries one public bool value, isTrue, and nothing else.
 */
using UnityEngine;

public class BoolBinding : MonoBehaviour {

    public bool isTrue;
}
