/*
 * Builds a looping belt of prefab copies under a grid and slides them right every frame while
 * moveTransporter is set. Every 0.1 seconds the last copy is checked; once it passes the right
 * side, it is moved just in front of the first copy and put at the head of the list.
 */
using UnityEngine;

public class LuggageTransporterHandler : MonoBehaviour {

  public bool moveTransporter = true;

  public GameObject prefabTransporter;

  public float speed;

  private float sizeTransporter;

  private float originX;
  private BetterList<GameObject> goList;

  private GameObject goBuffer;
  private GameObject invokeRepeatGOBuffer;
  private GameObject goSaveBuffer;
  private Vector3 positionBuffer;
  private UIGrid gridBuffer;

  void Awake()
  {
    goList = new BetterList<GameObject>();

    if(AMTools.isHD)
      sizeTransporter = prefabTransporter.GetComponent<UIWidget>().width * 2;
    else
      sizeTransporter = prefabTransporter.GetComponent<UIWidget>().width;

    gridBuffer = GetComponent<UIGrid>();
    gridBuffer.cellWidth = sizeTransporter - 1;

    // Half the width, negated. In the editor with HD on, a width of 2048 is used instead of the
    // screen's.
    originX = (AMTools.isHD && UnityEngine.Application.isEditor ? 2048 : Screen.width) / -2f;

    // Example: a width of 1024 and a transporter size of 256 give ceil(4) + 3 = 7 copies.
    for (int i = 0,
      j = Mathf.CeilToInt((AMTools.isHD && UnityEngine.Application.isEditor ? 2048 : Screen.width) / sizeTransporter)
        + 3; i < j; i++)
    {
      goList.Add(NGUITools.AddChild(gameObject, prefabTransporter));
      goList[i].name = i.ToString();
    }

    gridBuffer.Reposition();

    InvokeRepeating("VerifyTransporter", 0, 0.1f);
  }

  void Update()
  {
    if(!moveTransporter)
      return;
    for (int i = 0; i < goList.size; i++)
    {
      goBuffer = goList[i];
      goBuffer.transform.Translate(Vector3.right * Time.deltaTime * speed, Space.Self);
    }
  }

  void VerifyTransporter()
  {
    invokeRepeatGOBuffer = goList[goList.size - 1];
    positionBuffer = invokeRepeatGOBuffer.transform.localPosition;
    if(positionBuffer.x >= (AMTools.isHD && UnityEngine.Application.isEditor ? 2048 : Screen.width) + sizeTransporter)
    {
      goList.Remove(invokeRepeatGOBuffer);
      // One size minus one unit to the left of the first copy, which matches the grid's cell
      // width.
      positionBuffer.x = goList[0].transform.localPosition.x - sizeTransporter + 1;
      invokeRepeatGOBuffer.transform.localPosition = positionBuffer;
      goList.Insert(0, invokeRepeatGOBuffer);
    }
  }
}
