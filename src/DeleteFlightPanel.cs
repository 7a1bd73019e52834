using UnityEngine;

/// <summary>
/// The area shown while a flight of the weekly planning is moved: a flight dropped on it is deleted.
/// </summary>
public class DeleteFlightPanel : MonoBehaviour
{
    [SerializeField] private UIWidget _deletionArea;

    // Whether that screen position (the pointer) lies on the deletion area.
    public bool ObjectIsInDeletionArea(Vector3 screenPosition)
    {
        Camera uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        if (uiCamera == null || _deletionArea == null || !gameObject.activeInHierarchy)
            return false;
        Transform area = _deletionArea.transform;
        Vector3 center = uiCamera.WorldToScreenPoint(area.position);
        Vector3 corner = uiCamera.WorldToScreenPoint(area.TransformPoint(new Vector3(_deletionArea.width / 2f, _deletionArea.height / 2f, 0f)));
        float halfWidth = Mathf.Abs(corner.x - center.x);
        float halfHeight = Mathf.Abs(corner.y - center.y);
        return Mathf.Abs(screenPosition.x - center.x) <= halfWidth && Mathf.Abs(screenPosition.y - center.y) <= halfHeight;
    }
}
