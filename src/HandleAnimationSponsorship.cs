/*
 * Drives the sponsorship screen's animations with DOTween and NGUI tweens: a truck that drives
 * horizontally while bobbing vertically, a max-gain badge whose pulse is rebuilt every eight
 * seconds, and clouds that drift left and respawn at the right edge. Awake finds the truck, gain
 * label and badge by child path and sets the cloud area, so it must run before any Start method.
 * When the truck arrives, it switches the sound's "transition" parameter and fades in the gain
 * label.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

public class HandleAnimationSponsorship : MonoBehaviour
{
	GameObject truck;
	UILabel gainValue;
	GameObject maxGainSprite;
	
	[Header("Truck Animation")]
	public AnimationCurve animationTruck;
	public AnimationCurve animationShake;
	Sequence truckMoveSequence;
	public float valueFlottements;
	public float speedTruckFlottements;
	public float speedTruckMove;
	
	[Header("Gain Animation")]
	public AnimationCurve animationGainRotation;
	public AnimationCurve animationGainScale;
	Sequence gainMoveSequence;
	public float valueRotation;
	public float valueScale;
	public float speedRotation;
	public float speedScale;
	IEnumerator gainAnimationRoutine;

	[Header("Nuage Animation")]
	public GameObject[] nuages;
	Sequence nuageMoveSequence;
	Vector3 topRightArea;
	Vector3 botLeftArea;
	public float nuageSpeedMin;
	public float nuageSpeedMax;

	public KeepLoadedAudioClip TruckAudioClip;

	public void Awake()
	{
		truck = transform.Find("AnimPanelWithSmalClip/Car").gameObject;
		gainValue = transform.Find("AnimPanelWithSmalClip/Car/Raised").GetComponent<UILabel>();
		maxGainSprite = transform.Find("AnimPanelWithSmalClip/MaxGain").gameObject;

		// Clouds travel from topRightArea.x to botLeftArea.x, and the y values of the two corners
		// bound their respawn heights.
		topRightArea = new Vector3(571.7f, 112.4f, 0);
		botLeftArea = new Vector3(-570.5f, 50.4f, 0);

		// HD layouts use doubled coordinates, so the right edge 571.7 becomes 1143.4.
		if (AMTools.isHD)
		{
			topRightArea *= 2f;
			botLeftArea *= 2f;
		}
	}

	public void StartAnimationTruck(float endTruckXPosition, Vector3 startTruckStep, float ratioSpeed)
	{
		// Killing a running sequence first lets the truck be restarted without two tweens driving
		// it at once.
		if (truckMoveSequence != null)
			truckMoveSequence.Kill();

		truckMoveSequence = DOTween.Sequence();

		// The move lasts speedTruckMove * ratioSpeed seconds; its completion also kills the whole
		// sequence, which stops the bobbing.
		truckMoveSequence.Join(truck.transform.DOLocalMoveX(endTruckXPosition, speedTruckMove * ratioSpeed)
		                      .SetEase(animationTruck)
		                      .OnComplete(delegate
									  {
										  TruckAudioClip.SetParamValue("transition", 1);
										  gainValue.GetComponent<TweenAlpha>().PlayForward();
										  truckMoveSequence.Kill();
									  }))
			.OnStart(delegate
					{
						// The returned clip is kept so the completion callback can set its
						// transition parameter.
						TruckAudioClip = AudioManager.Instance.PlaySoundWithoutSaveWithParam("event:/Specials/sponsor_car", "transition", 0);
					});

		// Loop count fits the bobbing into the move time, so a 3 s move with 0.5 s bobs gives 6
		// yoyo loops.
		truckMoveSequence.Join(truck.transform.transform.DOLocalMoveY(startTruckStep.y + valueFlottements, speedTruckFlottements)
		                       .SetEase(animationShake)
		                       .SetLoops((int)(speedTruckMove * ratioSpeed / speedTruckFlottements),LoopType.Yoyo));
		
		truckMoveSequence.Play();
	}

	public void StartAnimationGain()
	{
		// Assigning the sequence here makes the routine's non-null check pass.
		gainMoveSequence = DOTween.Sequence();

		gainAnimationRoutine = GainAnimationRoutine();

		StartCoroutine(gainAnimationRoutine);
	}

	IEnumerator GainAnimationRoutine()
	{
		// -- Gain Animation -- //
		if (gainMoveSequence != null)
		{
			// Each pass builds a fresh sequence: rotation waits 2 s, plays the gift sound and
			// repeats speedScale / speedRotation times, while the scale runs once over speedScale,
			// then the badge is reset to zero rotation and unit scale.
			gainMoveSequence = DOTween.Sequence();
			
			gainMoveSequence.Join(maxGainSprite.transform.DOLocalRotate(new Vector3(0,0,valueRotation), speedRotation, RotateMode.Fast)
			                      .SetEase(animationGainRotation)
			                      .SetLoops((int)(speedScale / speedRotation),LoopType.Restart)
			                      .SetDelay(2f)
									  .OnStart(delegate
									{
										AudioManager.Instance.PlayOneShot("event:/Specials/sponsor_gift");
									}));
			gainMoveSequence.Join(maxGainSprite.transform.DOScale(new Vector3(valueScale,valueScale,valueScale),
			                                                      speedScale)
			                      .SetEase(animationGainScale).OnComplete(delegate
			        {
				maxGainSprite.transform.localEulerAngles = Vector3.zero;
				maxGainSprite.transform.localScale = Vector3.one;
			}));
			
			gainMoveSequence.Play();
			
			// After 8 s the routine starts itself again as a new coroutine.
			yield return new WaitForSeconds(8f);
			
			gainAnimationRoutine = GainAnimationRoutine();
			
			StartCoroutine(gainAnimationRoutine);
		}
	}

	public void StartAnimationNuage()
	{
		for (int i=0; i<nuages.Length; i++)
		{
			GameObject nuage = nuages[i];
			TweenPosition tween = nuage.GetComponent<TweenPosition>();
			tween.from = nuages[i].transform.localPosition;
			tween.to = new Vector3(botLeftArea.x, nuages[i].transform.localPosition.y, nuages[i].transform.localPosition.z);
			tween.duration = Random.Range(nuageSpeedMin, nuageSpeedMax);
			// Shortens the first pass by the distance already covered: a cloud halfway across
			// (ratio 0.5) gets half its random duration, one at the right edge keeps it all.
			float ratio = 1 - (tween.from.x - botLeftArea.x) / (topRightArea.x - botLeftArea.x);
			tween.duration -= tween.duration * ratio;
			// Each finished pass hands the cloud to UpdateAnimationNuage, which replays it, so
			// clouds loop.
			EventDelegate.Add(tween.onFinished, delegate
				{
					UpdateAnimationNuage(nuage);
				});
			tween.PlayForward();
		}
	}

	public void UpdateAnimationNuage(GameObject nuage)
	{
		TweenPosition tween = nuage.GetComponent<TweenPosition>();
		// Later passes start at the right edge at a random height between the corners, keep that
		// height to the left edge and use a full random duration.
		tween.from = new Vector3(topRightArea.x, Random.Range(topRightArea.y,botLeftArea.y), nuage.transform.localPosition.z);
		tween.to = new Vector3(botLeftArea.x, tween.from.y, nuage.transform.localPosition.z);
		tween.duration = Random.Range(nuageSpeedMin, nuageSpeedMax);
		// Rewinds to the new start position before replaying.
		tween.ResetToBeginning();
		tween.PlayForward();
	}
}
