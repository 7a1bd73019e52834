/*
 * A component holding one inspector-editable string, "default" unless set.
 */
using UnityEngine;

public class StringParameter : MonoBehaviour {
	
	public string _value = "default";
}
