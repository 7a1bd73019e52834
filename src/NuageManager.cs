using DG.Tweening;
using UnityEngine;

/// <summary>
/// The clouds over the home map at start-up: the first move half opens them (the tutorial stops there), the second
/// one clears the map. nuageAnimationInProgress holds while they move, for the screens that wait for them.
/// </summary>
public class NuageManager : MonoBehaviour
{
	[SerializeField] private Transform _leftClouds;
	[SerializeField] private Transform _rightClouds;
	[SerializeField] private float _moveDuration = 1f;
	[SerializeField] private float _halfOpenX = 400f;
	[SerializeField] private float _openX = 1200f;

	private static NuageManager _instance;

	public static NuageManager instance
	{
		get
		{
			if (_instance == null)
				_instance = new GameObject("NuageManager").AddComponent<NuageManager>();
			return _instance;
		}
	}

	public bool nuageAnimationInProgress { get; private set; }

	private void Awake()
	{
		if (_instance == null)
			_instance = this;
	}

	public void StartFirstMove()
	{
		MoveClouds(_halfOpenX, null);
	}

	public void StartSecondMove()
	{
		MoveClouds(_openX, null);
	}

	public void StartFirstThenSecond()
	{
		MoveClouds(_halfOpenX, StartSecondMove);
	}

	private void MoveClouds(float x, TweenCallback then)
	{
		nuageAnimationInProgress = true;
		if (_leftClouds != null)
			_leftClouds.DOLocalMoveX(-x, _moveDuration);
		Tweener move = _rightClouds != null ? _rightClouds.DOLocalMoveX(x, _moveDuration) : transform.DOLocalMoveX(transform.localPosition.x, _moveDuration);
		move.OnComplete(() =>
		{
			nuageAnimationInProgress = false;
			if (then != null)
				then();
		});
	}
}
