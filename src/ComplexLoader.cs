/*
 * Runs a looping loading overlay built from DOTween sequences. StartLoading grows and widens a
 * background and fades in its contents, then hands over to ContinueToStep2, which replays a plane
 * crossing a progress bar until EndLoading kills it and plays the closing. The two sequence fields
 * are the only shared state: StartLoading refuses to start while either is playing, and EndLoading
 * kills both before building its own.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class ComplexLoader : MonoBehaviour 
{
	public Transform LeftAnchor;
	public Transform RightAnchor;
	public UIWidget LoadingBackground;
	public UIWidget Contener;
	public UIProgressBar ProgressBarLine;
	public UIProgressBar ProgressBarPlane;
	public Transform PlaneTransform;
	public UIWidget Mask;

	public UILabel LabelLoading;

	public AnimationCurve BouncingCurve;
	public AnimationCurve NormalMaterialStyleCurve;
	public AnimationCurve FasterMaterialStyleCurve;
	public AnimationCurve SteppedMaterialStyleCurve;

	private Sequence startSequence;
	private Sequence step2Sequence;

	public void StartLoading()
	{
		if (startSequence != null && startSequence.IsPlaying() ||
		    step2Sequence != null && step2Sequence.IsPlaying())
		{
			Debug.Log("STOP LAUNCHING COMPLEX LOADER");
			return;
		}

		Mask.SetAnchor(GetComponentInParent<Camera>().gameObject, 0, 0, 0, 0);
		gameObject.SetActive(true);
		startSequence = DOTween.Sequence();
		LoadingBackground.transform.localScale = Vector3.zero;
		LoadingBackground.width = LoadingBackground.minWidth;
		Contener.alpha = 0.0f;
		ProgressBarLine.fillDirection = UIProgressBar.FillDirection.LeftToRight;
		ProgressBarPlane.fillDirection = UIProgressBar.FillDirection.LeftToRight;
		ProgressBarPlane.value = 0;
		ProgressBarPlane.alpha = 0.0f;
		ProgressBarLine.value = 0.0f;
		PlaneTransform.localEulerAngles = Vector3.zero;

		// Timeline: a 0.3 s scale-in while the mask fades to 0.6, then a 0.5 s widening from 10 to
		// 663 pixels (20 to 1326 when HD) while the plane bar is set to 0.01, then a 0.2 s content
		// fade-in and a 0.1 s plane bar fade-in, 1.1 seconds in all.
		startSequence.Append(LoadingBackground.transform.DOScale(1.0f, 0.3f).SetEase(BouncingCurve))
			         .Join(DOTween.To(()=> Mask.alpha, x=> Mask.alpha = x, 0.6f, 0.2f).SetEase(FasterMaterialStyleCurve))
					.Append(DOTween.To(x=> LoadingBackground.width = (int)x, AMTools.isHD ? 20 : 10, AMTools.isHD ? 1326: 663, 0.5f).SetEase(BouncingCurve))
			         .Join(DOTween.To(x => ProgressBarPlane.value = x, 0, 0.01f, 0))
					.Append(DOTween.To(x => Contener.alpha = x, 0.0f, 1.0f, 0.2f).SetEase(NormalMaterialStyleCurve))
					.Append(DOTween.To(x => ProgressBarPlane.alpha = x, 0.0f, 1.0f, 0.1f))
					.OnComplete(()=>ContinueToStep2());
	}
	

	public void ContinueToStep2()
	{
		// Two run-and-turn passes make one cycle. Each turn adds 180 degrees and flips the fill
		// direction, so after two turns the plane and bars are back as they started. Each cycle
		// lasts (0.2 + 7 + 0.3) × 2 = 15 seconds and rebuilds itself when it completes.
		step2Sequence = DOTween.Sequence();
		
		Run(step2Sequence);
		RotateAndMinimize(step2Sequence);

		Run(step2Sequence);
		RotateAndMinimize(step2Sequence);

		step2Sequence.OnComplete(()=>ContinueToStep2());
	}

	private void Run(Sequence sequence)
	{
		sequence.Append(DOTween.To(()=>ProgressBarLine.value, x => ProgressBarLine.value = x, 0, 0.2f).SetEase(FasterMaterialStyleCurve))
					.Append(DOTween.To(x => ProgressBarPlane.value = x, 0, 1, 7.0f).SetEase(SteppedMaterialStyleCurve).OnUpdate(()=>{ ProgressBarLine.value = ProgressBarPlane.value;}));
	}
	private void RotateAndMinimize(Sequence sequence)
	{
		sequence.Append(PlaneTransform.DORotate(new Vector3(0, 0, 180), 0.3f, RotateMode.WorldAxisAdd).SetEase(NormalMaterialStyleCurve))
					.Join(DOTween.To(x => ProgressBarLine.alpha = x, 0.0f, 1, 0.3f).SetEase(NormalMaterialStyleCurve).OnComplete(()=> 
					      { 
							// Runs once the 0.3-second turn ends; resetting the plane value to 0
							// readies the next pass from the other side.
							ProgressBarLine.enabled = false;

							if (ProgressBarLine.fillDirection == UIProgressBar.FillDirection.LeftToRight)
							{
								ProgressBarLine.fillDirection = UIProgressBar.FillDirection.RightToLeft;
								ProgressBarPlane.fillDirection = UIProgressBar.FillDirection.RightToLeft;
							}
							else
							{
								ProgressBarLine.fillDirection = UIProgressBar.FillDirection.LeftToRight;
								ProgressBarPlane.fillDirection = UIProgressBar.FillDirection.LeftToRight;
							}

							ProgressBarPlane.value=0;
						}));
	}

	public void TypeWriterFinished()
	{
		// Unity cannot start a coroutine on an inactive object, so a typewriter that finishes
		// after the loader is hidden does not restart.
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(RebootTypeWriter());
		}
	}

	private IEnumerator RebootTypeWriter()
	{
		yield return new WaitForSeconds(1.5f);
		LabelLoading.GetComponent<TypewriterEffect>().ResetToBeginning();	
	}

	public void EndLoading()
	{
		if (step2Sequence != null && step2Sequence.IsPlaying())
		{
			step2Sequence.Kill();
		}
		
		if (startSequence != null)
		{
			startSequence.Kill();
		}
		startSequence = DOTween.Sequence();
		startSequence.Append(DOTween.To(()=> Contener.alpha, x => Contener.alpha = x, 0.0f, 0.2f).SetEase(NormalMaterialStyleCurve))
					.Append(DOTween.To(()=> LoadingBackground.width, x=> LoadingBackground.width = x, AMTools.isHD ? 20 : 10, 0.5f).SetEase(BouncingCurve))
			         .Append(LoadingBackground.transform.DOScale(0.0f, 0.3f).SetEase(BouncingCurve).OnComplete(()=> gameObject.SetActive(false)))
					.Append(DOTween.To(()=> Mask.alpha, x=> Mask.alpha = x, 0.0f, 0.5f).SetEase(NormalMaterialStyleCurve));
	}
}
