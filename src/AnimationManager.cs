/*
 * Animation state names and a serializable pairing of a clip with its state.
 */
using UnityEngine;

public enum AnimationStateEnum
{
	IDEAL,
	WALK,
	RUN,
	FIGHT,
	DEATH
}

[System.Serializable]
public struct AnimationClipInfo
{
	public AnimationClip animaitonClip;
	public AnimationStateEnum clipName;
};
