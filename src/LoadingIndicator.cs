// The spinning loader put over a screen while it waits for the server (AMTools.SpawnLoadingPrefab), written from its callers.
using UnityEngine;

public class LoadingIndicator : MonoBehaviour
{
}
