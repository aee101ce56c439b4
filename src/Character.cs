/*
 * Base for units that walk along a lane in integer steps. Each MovePlayer call advances
 * m_position.z by speedPerFrame along direction.z while simulating. Once the distance from
 * initialPos reaches TOTAL_LANE_DIST, the unit scores for its owner, dies and is recorded in its
 * owner's dead list. Health changes go through setHealth, whose death check records the death tick
 * and the dead list entry. saveData keeps per-tick snapshots keyed by tick, and
 * writeDataToFileForServer formats a comma-separated status line. m_Start finds the
 * AnimationController, so animation calls have an effect only after it runs.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class Character : MonoBehaviour {

    public long StartReadyStateTime;
    
    public bool IsMe { get; set; }

    public Vector3 direction {
        get; protected set;
    }

    public Vector3 currentPosition;
    

    public bool isSpawnFromSpecialCharacter {
        get;
        protected set;
    }

    public bool IsAddedFromServer {
        get; protected set;
    }

    /// <summary>
    /// One SavedData per tick; saveData replaces an existing entry for the same tick.
    /// </summary>
    public Dictionary<long, SavedData> trackPlayerState = new Dictionary<long, SavedData>();

    public struct SaveState {
        public Vector3 position;
        public int health;
    }


    /// <summary>
    /// The tick passed in when health reached 0 or the unit reached the end of the lane.
    /// </summary>
    public int deathTime {
        get; private set;
    }

    public Vector3 initialPos;
    protected int health;
    protected int initialHealth;
    protected int scoreToAdd;
    /// <summary>
    /// Z units moved per MovePlayer call while simulating; replaced through setMoveSpeed.
    /// </summary>
    protected int speedPerFrame;
    protected int initialSpeedPerFrame;
    protected float moveAnimspeed;
    public string player_Friend_id;
    public ElementType elementType;
    public int buildingId;
    public int spawnAmrit;
    public int attackMultiplier;
    public int damagePerSecond;
    public int initialDamagePerSecond;
    public string character_id;
    public bool isObjectActivated;
    /// <summary>
    /// Position before the latest MovePlayer step.
    /// </summary>
    protected Vector3 endPosDelta;
    protected Vector3 m_position_Anim;
    public Vector3 m_position;
    public float moveSpeedAnimFactor;

    public int elementId {
        get; protected set;
    }

    private void Awake() {
       
    }
    protected bool shouldSimulate;
    public AnimationController animationController;
	public bool isStartCalled;

	/// <summary>
	/// Looks for the AnimationController on this object, then in children, and sets it to Mecanim
	/// mode with IsMe and the default parameter name.
	/// </summary>
	public void m_Start () {
        isStartCalled = true;
        animationController = GetComponent<AnimationController>();
        if (animationController == null) {
            animationController = GetComponentInChildren<AnimationController> ();
        }
		if (animationController != null) {
			animationController.setInfo(IsMe, AnimationController.animationTypeEnum.MECHANIM);
		}
    }
	
	public virtual void m_Update (float dt)
    {

    }

    /// <summary>
    /// Example: initialPos.z 0, direction.z -1 and distance 500 give z -500; x and y come from
    /// initialPos.
    /// </summary>
    public Vector3 getPositionAccToDistanceTravelled(int distanceTravelled_) {
        Vector3 pos = initialPos;
        pos.z = initialPos.z + (direction.z * distanceTravelled_);
        return pos;
    }

    public int getDistanceCovered() {
        // Absolute z travel from initialPos, truncated to an int.
        return (int)Mathf.Abs(m_position.z - initialPos.z);
    }

    public void MovePlayer(int dt_)
    {
        endPosDelta = m_position;
        float finalZ = m_position.z;
        if (shouldSimulate) {
            // Example: z 100, speed 20 and direction.z 1 give 120.
            finalZ = m_position.z + getMoveSpeed() * direction.z;
            Vector3 pos = new Vector3(m_position.x, m_position.y, finalZ);
            m_position = pos;
        }
        m_position_Anim = m_position;
        // finalZ equals the current z when frozen, so a frozen unit already at the lane end still
        // takes this branch on each call. Example: initialPos.z 0 and finalZ 9379 reach the limit.
        if (Mathf.Abs(finalZ - initialPos.z) >= GameConst.TOTAL_LANE_DIST) {
            GameManager.Instance.setScore(IsMe, scoreToAdd, buildingId);
            if(animationController != null)
                animationController.changeAnimationState(AnimationStateEnum.DEATH);
            health = 0;
            deathTime = dt_;
            isObjectActivated = false;
            // Spells, units spawned by special characters and units added from the server are not
            // recorded, and an id already in the list is not added twice.
            if(elementType != ElementType.SPELL && !isSpawnFromSpecialCharacter && !IsAddedFromServer) {
                if (IsMe) {
                    if (!isPlayerAlreadyPresentInList(GameManager.Instance.m_GameInfo.DeadCharacterId, character_id))
                        GameManager.Instance.m_GameInfo.DeadCharacterId.Add(character_id);
                }
                else if (!isPlayerAlreadyPresentInList(GameManager.Instance.opponentGameInfo.DeadCharacterId, character_id))
                    GameManager.Instance.opponentGameInfo.DeadCharacterId.Add(character_id);
            }
            
        } else {
		    if (animationController != null) {
			    // Walking uses moveAnimspeed, which updateAnimationSpeed derives from the move
			    // speed.
			    animationController.changeAnimationState (AnimationStateEnum.WALK, moveAnimspeed);
		    }
        }
       

    }
    


    public void reduceDamageFactorHealth (int damageFactor, int dt_) {
        underAttack(damageFactor, dt_);
    }

    public void underAttack(int damage, int dt_) {
        setHealth(health - damage, dt_);
    }

    public void healCharacter(int healFactor_, int dt_) {
        // Healing is capped at initialHealth: health 80, heal 30 and initialHealth 100 give 100.
        int finalHealth = healFactor_ + health;
        if (initialHealth < finalHealth) {
            setHealth(initialHealth, dt_);

        } else {
            setHealth(finalHealth, dt_);
        }
    }

    /// <summary>
    /// Any value is stored, including negatives; checkHealthForDeath clamps values at or below 0 to
    /// 0.
    /// </summary>
    public void setHealth(int finalHealth, int dt_) {
        health = finalHealth;
        checkHealthForDeath(dt_);
    }

    public int getHealth() {
        return health;
    }

    public int getInitialHealth() {
        return initialHealth;
    }

    /// <summary>
    /// Unlike the lane-end case in MovePlayer, this neither adds score nor starts the DEATH
    /// animation. It runs on every call while health is 0 or less, so deathTime takes the latest
    /// dt_.
    /// </summary>
    public void checkHealthForDeath(int dt_) {
        if (health <= 0) {
            deathTime = dt_;

            isObjectActivated = false;
            health = 0;
            if (elementType != ElementType.SPELL){
                if (IsMe) {

                    if (!isPlayerAlreadyPresentInList(GameManager.Instance.m_GameInfo.DeadCharacterId, character_id) && !isSpawnFromSpecialCharacter && !IsAddedFromServer)
                        GameManager.Instance.m_GameInfo.DeadCharacterId.Add(character_id);
                }
                else if (!isPlayerAlreadyPresentInList(GameManager.Instance.opponentGameInfo.DeadCharacterId, character_id) && !isSpawnFromSpecialCharacter && !IsAddedFromServer)
                    GameManager.Instance.opponentGameInfo.DeadCharacterId.Add(character_id);
            }
        }
    }

    private bool isPlayerAlreadyPresentInList(List<string> list_, string stringToCompare_) {
        foreach (string character_id in list_)
            if (character_id.Equals(stringToCompare_) == true)
                return true;

        return false;
    }

    public bool isDead() {
        return (health > 0) ? false : true;
    }

    /// <summary>
    /// Produces the tick, character_id, "l" plus the lane id, distance from base, health and the
    /// owner's final score, joined by commas. The owner is chosen by whether player_Friend_id is
    /// the current user.
    /// </summary>
    public string writeDataToFileForServer(int dtCount_) {
        string delimiter_ = ",";
        string score = string.Empty;
        if(NordaVel.NetworkInterface.MainApp.m_mainApp.isCurrentUser(player_Friend_id)) {
            score = GameManager.Instance.m_GameInfo.FinalScore.ToString();
        }
        else {
            score = GameManager.Instance.opponentGameInfo.FinalScore.ToString();
        }
        string laneId = GameManager.Instance.getLaneIdFromBuidlingId(buildingId).ToString();
        float distanceFromBase = Mathf.Abs(initialPos.z - m_position.z);
        string content = dtCount_ + delimiter_ +
                        character_id + delimiter_ +
                        "l" + laneId + delimiter_ +
                        distanceFromBase + delimiter_ +
                        health + delimiter_ + score;

        return content;
    }

    public void saveData(int savedDT) {
        if (trackPlayerState.ContainsKey(savedDT))
            trackPlayerState.Remove(savedDT);
        SavedData dataToSave = new SavedData();
        dataToSave.position = m_position;
        dataToSave.myScore = GameManager.Instance.getMyScoreLaneWise(buildingId);
        dataToSave.opponentScore = GameManager.Instance.getOpponentScoreLaneWise(buildingId);
        dataToSave.health = health;

        trackPlayerState.Add(savedDT, dataToSave);
    }

    /// <summary>
    /// Tries Renderer, then SpriteRenderer on this object, then in children, then under the first
    /// child.
    /// </summary>
    public Renderer getRenderer() {
        Renderer render = GetComponent<Renderer>();
        if (render == null)
            render = GetComponent<SpriteRenderer>();
        if (render == null)
            render = GetComponentInChildren<SpriteRenderer>();
        if (render == null)
            render = transform.GetChild (0).GetComponentInChildren<SpriteRenderer>();
        
        return render;
    }

    public void setMoveSpeed(int moveSpeedPerDelta_, bool isSpeedUp_ = false) {
        // Only replaces the speed; the animation speed changes only when updateAnimationSpeed is
        // called.
        speedPerFrame = moveSpeedPerDelta_;
    }

    public void updateAnimationSpeed() {
        // Example: move speed 20 and factor 0.05 give an animation speed of 1.0.
        moveAnimspeed = (getMoveSpeed() * moveSpeedAnimFactor);
        if (animationController != null) {
            animationController.changeMoveAnimSpeed(moveAnimspeed);
        }
    }

    public int getMoveSpeed() {
        return speedPerFrame;
    }

    public Vector3 getDirection()
    {
        return direction;
    }

    public int getInitialMoveSpeed() {
        return initialSpeedPerFrame;
    }

    public int getInitialDamagePerDelta() {
        return initialDamagePerSecond;
    }


    public void setDamagePerDelta(int damagePerDelta_) {
        damagePerSecond = damagePerDelta_;
    }

    public int getDamagePerDelta() {
        return damagePerSecond;
    }

    public void freezeSimulation(bool shouldFreeze_, bool isSpellDestroyed = false) {
        // Stops MovePlayer from advancing z; animation is paused separately through
        // showFreezeAnim.
        shouldSimulate = !shouldFreeze_;
        if (animationController == null) {
            return;
        }
    }

    public void showFreezeAnim(bool showAnim_) {
        if (animationController == null) {
            return;
        }

        // Showing the freeze animation pauses the Animator by turning simulation off.
        animationController.SimulateAnim(!showAnim_);
    }
}
