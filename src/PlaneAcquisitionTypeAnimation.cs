/*
 * Animates an acquisition screen's backdrop. Clouds under CloudsParent bob up and down without
 * end, and clouds under SpeedCloudsParent sweep left in a repeating loop. The Plane texture flies
 * left to right and changes to the next entry in Textures on each pass. Distances double when
 * AMTools.isHD is set. All motion runs on DOTween tweens started once from Start.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class PlaneAcquisitionTypeAnimation : MonoBehaviour
{
    public Texture2D[] Textures;
    
    int planeIndice;

    public Transform CloudsParent;
    List<Transform> _clouds;

    public Transform SpeedCloudsParent;
    List<Transform> _speedClouds;

    public UITexture Plane;

    public AnimationCurve PlaneCurve;
    public AnimationCurve CloudsCurve;

    void Start()
    {
        _clouds = new List<Transform>();
        // Random.Range with int bounds excludes the upper bound, so the first plane is Textures[0]
        // or Textures[1], which needs at least two textures.
        planeIndice = UnityEngine.Random.Range(0, 2);
        foreach (Transform t in CloudsParent)
        {
            // Each cloud drifts down by a random 20–100 units (HD) or 10–50 units over 10 seconds,
            // then yoyos back. A random start delay of up to 3 seconds keeps the clouds out of
            // phase.
            t.DOLocalMoveY(t.localPosition.y - (AMTools.isHD ? UnityEngine.Random.Range(20f, 100f) : UnityEngine.Random.Range(10f, 50f)), 10).SetEase(CloudsCurve).SetLoops(-1, LoopType.Yoyo).SetDelay(UnityEngine.Random.Range(0f, 3f));
            _clouds.Add(t);
        }
        MovePlane();

        _speedClouds = new List<Transform>();
        foreach (Transform t in SpeedCloudsParent)
        {
            MoveSpeedCloud(t);
            _speedClouds.Add(t);
        }

    }


    void MoveSpeedCloud(Transform t)
    {
        t.localPosition = new Vector3(0, AMTools.isHD ? UnityEngine.Random.Range(-200f, 200f) : UnityEngine.Random.Range(-100f, 100f), 0);
        // On completion the cloud is placed back at x 0 with a new height and sent again, giving
        // an endless stream at varying speeds.
        t.DOLocalMoveX(AMTools.isHD ? -2400 : -1200, UnityEngine.Random.Range(3f, 7f)).SetEase(Ease.Linear).OnComplete(() => { MoveSpeedCloud(t); });
    }

    void MovePlane()
    {
        Plane.mainTexture = Textures[planeIndice];
        // Two blendable tweens combine on the same transform: a 60 s vertical offset shaped by
        // PlaneCurve and a 20 s horizontal pass of 2200 (HD) or 1100 units.
        Plane.transform.DOBlendableLocalMoveBy(Vector3.up * 200, 60).SetEase(PlaneCurve).SetLoops(-1, LoopType.Restart);
        Plane.transform.DOBlendableLocalMoveBy(Vector3.right * (AMTools.isHD ? 2200 : 1100), 20).SetEase(Ease.Linear).OnComplete(()=>
        {
            planeIndice++;
            if (planeIndice >= Textures.Length)
                planeIndice = 0;

            // Killing every tween on the transform also stops the looping vertical tween, so each
            // new pass does not stack another vertical loop. The plane then restarts from the left
            // edge with the next texture, wrapping to index 0.
            DOTween.Kill(Plane.transform);
            Plane.transform.localPosition = AMTools.isHD ? new Vector3(-1134f, 0, 0) : new Vector3(-567f, 0, 0);
            MovePlane();
        });
    }
}
