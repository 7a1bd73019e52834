/*
 * On awake, stretches the attached widget to the screen's width.
 */
using UnityEngine;

public class LuggageTransporterSize : MonoBehaviour {

  void Awake()
  {
    GetComponent<UIWidget>().width = Screen.width;
  }
}
