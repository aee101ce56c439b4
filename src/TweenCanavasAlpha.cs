using UnityEngine;

/// <summary>
/// Fades the CanvasGroup on this object from one alpha to another.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class TweenCanavasAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate (float factor, bool isFinished)
	{
		GetComponent<CanvasGroup> ().alpha = from + (to - from) * factor;
	}
}
