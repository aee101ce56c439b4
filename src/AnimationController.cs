/*
 * Drives a character's animation from a small state enum, either through an integer parameter on a
 * Mecanim Animator or through a legacy Animation component. changeAnimationState first turns the
 * RedPlayer object to face 0 or 180 degrees on Y, following the game's global direction. It then
 * writes the state's integer value to the Animator parameter when the requested state differs from
 * the stored one, when the parameter holds neither matching value, or when the caller forces it.
 * Non-local characters get that value offset by 10. Animator speed follows animatorSpeed only
 * while SimulateAnim has enabled simulation, and is otherwise held at 0. Start resolves the
 * components, registers legacy clips and forces an initial state.
 */
using UnityEngine;

public class AnimationController : MonoBehaviour {

	/// <summary>
	/// Name of the Animator integer parameter that receives state values; it stays empty until
	/// setInfo assigns a non-empty name.
	/// </summary>
	private string stateName = string.Empty;

	[HideInInspector] private Animation animationAttached;

	public AnimationClipInfo[] clipsInAnimation;

	[HideInInspector] private Animator animator;

	public enum animationTypeEnum {
		MECHANIM,
		SPRITE_RENDERER
	}

	public animationTypeEnum animationType;

	public AnimationStateEnum currentAnimationState;

	public float animatorSpeed;

	private int direction;
	public bool isMe;

	private bool shouldSimulate;

	/// <summary>
	/// Added to a state's integer value for the opposing side (direction -1), so WALK is written as
	/// WALK + 10; the change check in changeAnimationState accepts either value as already playing.
	/// </summary>
	private readonly int backStateValueDiff = 10;

    private RedPlayer playerScript;

    /// <summary>
    /// True when the RedPlayer was found on the parent rather than on this object; this object's
    /// local position is then reset to zero on every state change.
    /// </summary>
    private bool isLocalPositionRequired;

    /// <summary>
    /// Resolves playerScript lazily, looking on this object first and then on the parent, and
    /// returns at once if it is already set.
    /// </summary>
    void setPlayerScript() {
        if(playerScript != null)
            return;
        playerScript = GetComponent<RedPlayer>();
        isLocalPositionRequired = false;
        if (playerScript == null) {
            isLocalPositionRequired = true;
            playerScript = transform.parent.GetComponent<RedPlayer>();
        }
    }

	public void changeAnimationState(AnimationStateEnum newAnimationState, float speed_ = 1.0f, bool isForceUpdate = false) {
		
		animatorSpeed = speed_;
		// A speed of 0 is replaced by 1, so a zero argument never stores a zero playback speed.
		if (animatorSpeed == 0)
			animatorSpeed = 1.0f;

		// direction is 1 for the local player and -1 otherwise; the start* methods turn -1 into
		// the +10 parameter offset.
		if (isMe)
			direction = 1;
		else
			direction = -1;

        

            if (playerScript == null){
                setPlayerScript();
            }

            // Only the Y angle changes and X and Z are kept; the rotation goes onto the
            // RedPlayer's transform, which may be the parent of this object.
            if (GameManager.Instance.m_direction == DirectionEnum.BACKWARD) {
                Quaternion rot = playerScript.transform.rotation;
                rot.eulerAngles = new Vector3(rot.eulerAngles.x, 180, rot.eulerAngles.z);
                playerScript.transform.rotation = rot;
                if (isLocalPositionRequired) {
                    transform.localPosition = Vector3.zero;
                }
            } else {
                Quaternion rot = playerScript.transform.rotation;
                rot.eulerAngles = new Vector3(rot.eulerAngles.x, 0, rot.eulerAngles.z);
                playerScript.transform.rotation = rot;
                if (isLocalPositionRequired) {
                    transform.localPosition = Vector3.zero;
                }
            }



            // Replays when forced, or in Mecanim mode with an animator when the new state differs
            // from the stored one or the parameter holds neither the value nor value + 10; sprite
            // mode only compares the stored state. Example: stored WALK, parameter holds WALK + 10
            // for an opponent, request WALK gives no replay.
            if (
                isForceUpdate ||
            (animationType == animationTypeEnum.MECHANIM && animator != null && ((newAnimationState != currentAnimationState)
                || ((int)newAnimationState != animator.GetInteger(stateName) && backStateValueDiff + (int)newAnimationState != animator.GetInteger(stateName)))
                ) 
                
                || (animationType == animationTypeEnum.SPRITE_RENDERER && newAnimationState != currentAnimationState)
            ) 
        {
			switch (newAnimationState) {
				case AnimationStateEnum.IDEAL :
					startIdealAnimation (direction);
					break;
				case AnimationStateEnum.WALK :
					startWalkingAnimation (direction);
					break;
				// RUN and DEATH write nothing to the Animator parameter, but they still reach the
				// speed update below and become the stored state.
				case AnimationStateEnum.RUN :

					break;
				case AnimationStateEnum.FIGHT :
					startFightingAnimation (direction);
					break;
				case AnimationStateEnum.DEATH :
					
					break;
				
			}

			if (animator != null) {
				// While simulation is off the animator is paused at speed 0 instead of using
				// animatorSpeed.
				animator.speed = shouldSimulate ? animatorSpeed : 0;
			}

		}
		// The stored state is updated even when the condition above skipped the replay.
		currentAnimationState = newAnimationState;
	}

	/// <summary>
	/// Jumps the current Animator state to the given normalized time; it does nothing when no
	/// Animator was found.
	/// </summary>
	public void setAnimatorTime(float normalizedTime_) {
		if (animator != null) {
			animator.ForceStateNormalizedTime (normalizedTime_);
		}
	}

	/// <summary>
	/// isMe is always assigned; in Mecanim mode a null or empty parameter name is ignored and the
	/// earlier stateName is kept.
	/// </summary>
	public void setInfo(bool isMe_, animationTypeEnum animationType_, string stateName_ = "State") {
		isMe = isMe_;

		if (animationType_ == animationTypeEnum.MECHANIM &&  string.IsNullOrEmpty(stateName_)) {
			return;
		}

		stateName = stateName_;
	}

	// Use this for initialization
	void Start () {
        // Same lookup as setPlayerScript: this object first, then the parent, setting
        // isLocalPositionRequired for the parent case.
        playerScript = GetComponent<RedPlayer>();
        isLocalPositionRequired = false;
        if (playerScript == null) {
            isLocalPositionRequired = true;
            playerScript = transform.parent.GetComponent<RedPlayer>();
        }

        switch (animationType) {
			case animationTypeEnum.MECHANIM :
				animator = GetComponent<Animator>();
				break;

			case animationTypeEnum.SPRITE_RENDERER : 
				// A legacy Animation component is added when the object has none.
				animationAttached = GetComponent<Animation>();

				if(animationAttached == null)
					animationAttached = gameObject.AddComponent<Animation>();

				foreach(AnimationClipInfo data in clipsInAnimation) {
					// Each clip is marked legacy and registered under its enum name; the clip
					// whose name is the enum's default value also becomes the default clip.
					data.animaitonClip.legacy = true;

					animationAttached.AddClip(data.animaitonClip, data.clipName.ToString());

					if (data.clipName == default(AnimationStateEnum)){
						animationAttached.clip = data.animaitonClip;
					}
				}

               
                break;
			
		}

		// Forces the stored inspector state to play at speed 2 before the SpriteRenderer is shown.
		changeAnimationState(currentAnimationState, 2, true);
		GetComponent<SpriteRenderer>().enabled = true;
	}

	/// <summary>
	/// Mecanim only: writes WALK, offset by 10 for direction -1; sprite mode does nothing.
	/// </summary>
	void startWalkingAnimation(int direction_) {
		switch (animationType) {
			case animationTypeEnum.MECHANIM:
				int animStateToBePlayed = (int)AnimationStateEnum.WALK;
				if (direction_ == -1) {
					animStateToBePlayed += backStateValueDiff;
				}
				animator.SetInteger (stateName, animStateToBePlayed);
				break;

			case animationTypeEnum.SPRITE_RENDERER : 
				break;
		}
	}

	void startFightingAnimation(int direction_) {
		switch (animationType) {
			case animationTypeEnum.MECHANIM:
                int animStateToBePlayed = (int)AnimationStateEnum.FIGHT;
				if (direction_ == -1) {
					animStateToBePlayed += backStateValueDiff;
				}
				animator.SetInteger (stateName, animStateToBePlayed);
				break;

			case animationTypeEnum.SPRITE_RENDERER : 
				break;
		}
	}

	void startIdealAnimation(int direction_) {
		switch (animationType) {
			case animationTypeEnum.MECHANIM:
                int animStateToBePlayed = (int)AnimationStateEnum.IDEAL;
				if (direction_ == -1) {
					animStateToBePlayed += backStateValueDiff;
				}
				animator.SetInteger (stateName, animStateToBePlayed);
				break;

			case animationTypeEnum.SPRITE_RENDERER : 
				break;
		}
	}

	/// <summary>
	/// Sets animator speed straight from the argument; unlike setCurrentAnimationSpeed it neither
	/// reads nor stores shouldSimulate.
	/// </summary>
	public void m_update(bool shouldSimulate_) {
		if (shouldSimulate_) {
			animator.speed = animatorSpeed;
		} else {
			animator.speed = 0;
		}
	}

	/// <summary>
	/// The speed is always stored for later state changes, but applied now only if an animator
	/// exists and simulation is on.
	/// </summary>
	public void setCurrentAnimationSpeed(float value_) {
		animatorSpeed = value_;
		if (animator != null && shouldSimulate) {
			animator.speed = value_;
		}
	}

	public void playSpriteAnimationManually() {
	}

	public void changeMoveAnimSpeed(float value_) {
		// Only WALK and RUN accept a movement-driven speed change; other states keep their speed.
		if(currentAnimationState == AnimationStateEnum.WALK || currentAnimationState == AnimationStateEnum.RUN) {
			setCurrentAnimationSpeed (value_);
		}
	}

	/// <summary>
	/// Only stores the flag; it takes effect at the next changeAnimationState or
	/// setCurrentAnimationSpeed call.
	/// </summary>
	public void SimulateAnim(bool shouldSimulate_) {
		shouldSimulate = shouldSimulate_;
	}

}
