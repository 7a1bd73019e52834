/*
 * On awake, gives the grid a cell width taken from the screen width, repositions it, and moves it
 * to the screen's left edge.
 */
using UnityEngine;

public class LuggageGridSize : MonoBehaviour {

  void Awake()
  {
    GetComponent<UIGrid>().cellWidth = -Screen.width + 1;
    GetComponent<UIGrid>().Reposition();
    Vector3 position = transform.localPosition;
    position.x = -Screen.width / 2f;
    transform.localPosition = position;
  }
}
