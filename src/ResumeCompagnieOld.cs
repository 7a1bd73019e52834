using static AM; // AM is the API root class
using DG.Tweening;
using Helper;
using I2.Loc;
using UnityEngine;

public class ResumeCompagnieOld : MonoBehaviour
{
}
