/*
 * Places the camera at a start height chosen by aspect ratio and, once FollowNut is called, eases
 * it down after the nut until it reaches a floor height.
 */
using UnityEngine;

public class BobCameraManager : MonoBehaviour
{
    [SerializeField] private GameObject _nut;
    private Camera _camera;

    private bool _followNut;

    private float MaxYPosition
    {
        get { return IsSupTo16_9 ? MaxYPositionSup16_9 : MaxYPositionInf16_9;}
    }

    private bool IsSupTo16_9
    {
        // 16f / 9f is about 1.778, so a 2:1 screen (2.0) picks the Sup16_9 values, while 16:9
        // itself picks the Inf16_9 values.
        get { return _camera.aspect > 16f / 9f; }
    }

    private Vector3 StartPosition
    {
        get { return IsSupTo16_9 ? StartPositionSup16_9 : StartPositionInf16_9; }
    }

    void Awake()
    {
        _camera = GetComponent<Camera>();
        Init();
    }

    void Update()
    {
        // The camera moves only while the nut is in the lower half of the screen and the camera is
        // still above the floor, so it never pulls back up.
        if (_followNut && _camera.WorldToScreenPoint(_nut.transform.position).y <= (Screen.height / 2f) && _camera.transform.localPosition.y > MaxYPosition)
        {
            _camera.transform.position = new Vector3(_camera.transform.position.x, Mathf.Lerp(_camera.transform.position.y, _nut.transform.position.y, Time.deltaTime * 3), _camera.transform.position.z);
            // The lerp can step below the floor in one frame, so the height is snapped back to
            // exactly MaxYPosition.
            if (_camera.transform.localPosition.y <= MaxYPosition)
            {
                _camera.transform.localPosition = new Vector3(_camera.transform.localPosition.x, MaxYPosition, _camera.transform.localPosition.z);
            }
        }
    }

    public void Init()
    {
        _followNut = false;
        _camera.transform.localPosition = StartPosition;
    }

    public void FollowNut()
    {
        _followNut = true;
    }

    private static Vector3 StartPositionSup16_9 = new Vector3(0, 226.4f, 0);
    private static Vector3 StartPositionInf16_9 = new Vector3(0, 115.3f, 0);
    private const float MaxYPositionSup16_9 = -580f;
    private const float MaxYPositionInf16_9 = -518f;
    private const float MoveSpeed = 3f;
}
