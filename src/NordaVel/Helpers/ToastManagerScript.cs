/*
 * Shows a toast message that stays fully opaque for lifeTime seconds, then fades its CanvasGroup
 * alpha to zero over about fadeTime seconds while playing a TweenPosition forward. The tween is
 * reset at both ends, and calling Show while a toast is running restarts the timing.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


namespace NordaVel.Helpers
{
	public class ToastManagerScript : MonoBehaviour {

		Text toastText;

		Image toastImage;

		CanvasGroup canvasGroup;

		public float lifeTime = 1.0f;

		public float fadeTime = 1.0f;

		Transform rt;

		TweenPosition tweenPos;

		IEnumerator coroutine;

		// Use this for initialization
		void Awake () 
		{
			toastText = GetComponentInChildren<Text>();
			toastImage = GetComponent<Image> ();
			canvasGroup = GetComponent<CanvasGroup> ();
			rt =GetComponent<Transform>();
			tweenPos = GetComponent<TweenPosition> ();
			// The toast starts hidden; the Image, CanvasGroup and TweenPosition must be on this
			// object, and the Text on it or on a child.
			canvasGroup.alpha = 0f;
		}

		public void Show(string message)
		{
			gameObject.SetActive (true);
			canvasGroup.alpha = 1f;
			toastText.text = message;

			if (coroutine != null) 
			{
				StopCoroutine (coroutine);
			}
			coroutine = ShowCoroutine ();
			StartCoroutine (coroutine);
		}

		IEnumerator ShowCoroutine()
		{
			tweenPos.ResetToBeginning ();
			yield return new WaitForSeconds (lifeTime);
			float totalTime = 0.0f;
			// At a fadeTime of 1 and 60 fps, alpha falls about 0.017 per frame; the clamp and the
			// final assignment make it end at exactly 0.
			float speed = 1.0f/fadeTime;
			while(totalTime <= fadeTime)
			{
				tweenPos.PlayForward ();
				float newAlpha = canvasGroup.alpha - (Time.deltaTime* speed);
				if (newAlpha < 0) {
					newAlpha = 0;
				}
				canvasGroup.alpha = newAlpha;
				totalTime += Time.deltaTime;
				yield return null;
			}
			canvasGroup.alpha = 0f;
			tweenPos.ResetToBeginning ();
		}

		public void Hide()
		{
			// Hides at once without stopping a running fade, which only lowers alpha further.
			canvasGroup.alpha = 0f;
		}
	}
}
