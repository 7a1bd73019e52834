/*
 * Replays the UI2DSpriteAnimation on the same object at random intervals: a coroutine plays it,
 * waits, and then starts a fresh copy of itself while playAnimation stays true.
 */
using System.Collections;
using UnityEngine;


	public class EyesAnimation : MonoBehaviour
	{

		private UI2DSpriteAnimation thisSpriteAnimation;

		private bool playAnimation;

		private float randomWait;

		// Use this for initialization
		void Start ()
		{
			thisSpriteAnimation = GetComponent<UI2DSpriteAnimation>();

			startAnimation();
		}

		public void startAnimation()
		{
			playAnimation = true;
			StartCoroutine(repeatAnimation());
		}


		IEnumerator repeatAnimation()
		{
			thisSpriteAnimation.Play();

            // randomWait starts at 0, so the first wait is 1.5 to 5 s; after that it is 0.5 to 5
            // s, and any wait under 1 s is followed by one of at least 1.5 s.
            if (randomWait < 1)
            {
                randomWait = Random.Range(1.5f, 5f);
            }
            else
            {
                randomWait = Random.Range(0.5f, 5f);

            }

			yield return new WaitForSeconds(randomWait);

			// Clearing playAnimation ends the chain only after the current wait has elapsed.
			if(playAnimation)
			StartCoroutine(repeatAnimation());

		}

		public void stopAnimation()
		{
			playAnimation = false;
			StopCoroutine(repeatAnimation());
		}

	}
