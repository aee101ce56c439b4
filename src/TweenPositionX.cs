using UnityEngine;

/// <summary>
/// Moves this object along x only. Callers give world positions (ChestBoxes flies a chest to its slot).
/// </summary>
public class TweenPositionX : UITweener
{
	public float from;
	public float to;

	protected override void OnUpdate (float factor, bool isFinished)
	{
		Vector3 p = transform.position;
		p.x = from + (to - from) * factor;
		transform.position = p;
	}
}
