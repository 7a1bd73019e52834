using static AM; // AM is the API root class
using DG.Tweening;
using Functions;
using Helper;
using I2.Loc;
using TMPro;
using UnityEngine;
using AM.Special;

public class ResumeCompagnieOld : MonoBehaviour
{
}
