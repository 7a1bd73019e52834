// Stand-in for the Unify-wiki HiResScreenShots script: a component the game only holds a reference to; no screen here.
using UnityEngine;

public class HiResScreenShots : MonoBehaviour { }
