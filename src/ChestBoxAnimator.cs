/*
 * Plays the chest's scale tween when the state is open. Any other state stops that tween and
 * resets the scale to 1.
 */
using UnityEngine;
using NordaVel.Structs;

public class ChestBoxAnimator : MonoBehaviour {

	EChestState chestState;

    public
	void setChestState(EChestState chestState_)
	{
		chestState = chestState_;
		if (chestState == EChestState.eChestStateOpen) 
		{
            transform.GetComponent<TweenScale>().enabled = true;
            transform.GetComponent<TweenScale> ().PlayForward ();
		}
		else
		{
            transform.GetComponent<TweenScale>().enabled = false; 
			transform.localScale = new Vector3 (1f, 1f, 1f);
		}

	}
}
