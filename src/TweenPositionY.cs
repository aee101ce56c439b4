using UnityEngine;

/// <summary>
/// Moves this object along y only. Callers give world positions (ChestBoxes flies a chest to its slot).
/// </summary>
public class TweenPositionY : UITweener
{
	public float from;
	public float to;

	protected override void OnUpdate (float factor, bool isFinished)
	{
		Vector3 p = transform.position;
		p.y = from + (to - from) * factor;
		transform.position = p;
	}
}
