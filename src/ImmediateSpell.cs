/*
 * Applies a spell's effect each simulation step to units in one lane, or in every lane for a
 * carpet bomb. Initialize stores timing, side and position. Process is then called with the lane
 * map and the current simulation time: before startTime it feeds a deploy countdown, and
 * afterwards it routes through m_Update to one handler per spell type. Handlers pick enemies or
 * allies by comparing each unit's IsMe with the spell's, and use parsedCharId as a key in each
 * unit's spellParticleObj so that a particle is attached only once. DestroySpell,
 * ResetCharacterProp and resetCharacterParticle undo the visual and stat changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class ImmediateSpell : Spell
{
    private string debugName;
    /// <summary>
    /// Numeric form of charID, used as the key in each player's spellParticleObj; it stays 0 if
    /// charID does not parse.
    /// </summary>
    private int parsedCharId;
    /// <summary>
    /// Lane-wide effect instance, created once by updateLaneParticlePrefab and detached and
    /// destroyed in DestroySpell.
    /// </summary>
    public GameObject spellParticleLaneWise;
    /// <summary>
    /// Makes sure the GameManager spell UI for this charID is destroyed once, on the first active
    /// Process call.
    /// </summary>
    private bool isSpellUIDestroyed = false;
    private int deployedTime;
    public GameObject movingParticlePrefab;
    public GameObject staticParticlePrefab;
    public GameObject staticParticlePrefabOpponent;
    /// <summary>
    /// Far end of the moving particle's path in simulation units; animateSpell divides x and z by
    /// 1000 to get world space.
    /// </summary>
    private Vector3 particleEndPos;

    public override void Initialize(long startTime_, SpellProperty spellProp_, Vector3 position_, int BuildingId_, bool isMe_, string charid_, int deployedTime_, Vector3 direction_,string displayName)
    {
        debugName = displayName;
        deployedTime = deployedTime_;
        charID = charid_;
        int.TryParse(charid_, out parsedCharId);
        isMe = isMe_;
        spellProp = spellProp_;
        startTime = startTime_;
        pointOfImpact = position_;
        // The end z lies 9000 units past the impact point, signed by the direction's z: z 1000
        // with direction z 1 gives 10000, and with -1 gives -10000.
        particleEndPos = new Vector3(position_.x,0.4f,direction_.z * (position_.z+ 9000));
        LaneId = BuildingId_;
        targetList = new List<RedPlayer>();
        MyPlayerList = new List<RedPlayer>();
    }

    /// <summary>
    /// Returns NONE when no properties are set, so it can be called before Initialize.
    /// </summary>
    public SpellType getSpellType()
    {
        if (spellProp != null)
        { return spellProp.spellType; }
        return SpellType.NONE;
    }

    /// <summary>
    /// Builds one comma-separated record of time, charID, debugName and the lane id prefixed with
    /// l, for example 120,7,Bomb,l2.
    /// </summary>
    public string writeDataToFileForServer(int dt_)
    {
        string dataStr = "";
        string delimiter = ",";
        string str = LaneId.ToString();
        //get time
        dataStr = dt_ + delimiter +
                   charID + delimiter +
                   debugName + delimiter +
                   "l" + str;
        return dataStr;
    }

    public void Process(Dictionary<int, Lane> laneList, int simulationDT)
    {
        // Active phase: the spell has started and has not yet expired.
        if (!isSpellDestroyed(simulationDT) && isReadyToSpawn(simulationDT))
        {
            if (gameObject.activeSelf == false)
            {
                gameObject.SetActive(true);
            }
            m_Update(laneList, simulationDT);
            if(!isSpellUIDestroyed)
            {
                isSpellUIDestroyed = true;
                GameManager.Instance.destroySpellUI(charID);
            }
        }
        else
        {
            //update UI for spawn time of character
            if (isSpellDestroyed(simulationDT) == false)
            {
                gameObject.SetActive(true);
                // Before startTime the fill falls from 1 at deployedTime toward 0 at startTime:
                // deployed at 1000, starting at 3000, with the time at 2000, gives 1000 / 2000 =
                // 0.5.
                float spawnTime = startTime - deployedTime;
                float currentTime = startTime - simulationDT;
                // No update once startTime is reached or passed, so the fill never goes to zero or
                // below.
                if (currentTime > 0)
                {
                    float fillAmount = currentTime / spawnTime;
                    GameManager.Instance.updateDelpoytTime(charID, fillAmount);
                }
            }
        }
    }

    /// <summary>
    /// Dispatches on spell type, and NONE and MIRROR do nothing; spellProp must be set, because it
    /// is dereferenced here without a check.
    /// </summary>
    public override void m_Update(Dictionary<int, Lane> laneList, int dt_)
    {
        switch (spellProp.spellType)
        {
            case SpellType.NONE:
                break;
            case SpellType.POISON:
                updatePoison(laneList, dt_); break;
            case SpellType.LANE_BOMB:
                updateBomb(laneList, dt_); break;
            case SpellType.SPEED_UP:
                updateSpeedUp(laneList, dt_); break;
            case SpellType.WIND:
                updateWindSpell(laneList, dt_); break;
            case SpellType.MIRROR:
                break;
            case SpellType.SHIELD:
                updateShield(laneList, dt_); break;
            case SpellType.CARPET_BOMB:
                updateCarpetBomb(laneList, dt_); break;
            case SpellType.HEALTH2X:
                updateHealth2X(laneList, dt_); break;
            case SpellType.FREEZE:
                updateFreeze(laneList, dt_); break;

        }
    }

    /// <summary>
    /// Freezes each spawned enemy in this spell's lane and starts its freeze animation. The lane
    /// effect is created and animated before the lane lookup, so it shows even when the lane is
    /// missing from the map.
    /// </summary>
    public void updateFreeze(Dictionary<int, Lane> laneList,int simulationDT)
    {
        int laneId = getLaneId();
        Lane lane = null;

        updateLaneParticlePrefab(GameManager.Instance.freezePfxPrefab, GameManager.Instance.freezePfxPrefabOpponent);
        animateSpell(simulationDT);

        if (!laneList.TryGetValue(laneId, out lane))
            return;

        foreach (RedPlayer player in lane.playersList)
        {
            if (player.IsMe != isMe && player.checkIfPlayerReadyToSpawn(simulationDT))
            {
                player.freezeSimulation(true);
                player.showFreezeAnim(true);
            }
        }
    }

    /// <summary>
    /// Hits spawned enemies in every lane, not only LaneId, applying Factor through underAttack on
    /// each call; the explosion and its sound are added once per unit, guarded by the parsedCharId
    /// key.
    /// </summary>
    public void updateCarpetBomb(Dictionary<int, Lane> laneList, int simulationDT)
    {
        foreach (KeyValuePair<int, Lane> entry in laneList)
        {
            Lane lane_ = entry.Value;
            foreach (RedPlayer player in lane_.playersList)
            {
                if (player.checkIfPlayerReadyToSpawn(simulationDT) && player.IsMe != isMe)
                {
                    player.underAttack(spellProp.Factor,simulationDT);
                    if (!player.spellParticleObj.ContainsKey(parsedCharId))
                    {
                        GameObject ParticleObj = addSpellParticleToPlayer(player, GameManager.Instance.explosionPrefab);
                        ParticleObj.transform.position = player.transform.position;
                        AudioManager.getInstance().playExplosionAudio();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Heals spawned allies in this lane by Factor on each call, after creating and moving the lane
    /// effect.
    /// </summary>
    public void updateHealth2X(Dictionary<int, Lane> laneList, int simulationDT)
    {
        updateLaneParticlePrefab(GameManager.Instance.healthPfxPrefab, GameManager.Instance.healthPfxPrefabOpponent);
        animateSpell(simulationDT);

        int laneId = getLaneId();
        Lane lane = null;

        if (!laneList.TryGetValue(laneId, out lane))
            return;
        foreach(RedPlayer player in lane.playersList)
        {
            if(player.checkIfPlayerReadyToSpawn(simulationDT) && player.IsMe == isMe)
            {
                player.healCharacter(spellProp.Factor,simulationDT);
            }
        }
    }

    /// <summary>
    /// Sets health to 0 for any spawned enemy in this lane whose distance covered is within
    /// spellProp.range of the lane end: with a total of 10000 and a range of 2000, units at 8000 or
    /// more are killed. Returns before touching the static effects when the lane is missing.
    /// </summary>
    public void updateShield(Dictionary<int, Lane> laneList, int simulationDT)
    {
        int laneId = getLaneId();
        Lane lane = null;

        if (!laneList.TryGetValue(laneId, out lane))
            return;

        // Only one of the two static effects shows, the own-side one when isMe; both fields must
        // be assigned, as they are used without a null check.
        staticParticlePrefab.SetActive(isMe);
        staticParticlePrefabOpponent.SetActive(!isMe);

        // Moves the opponent effect 2 units back along z when the opponent faces backward.
        if (GameManager.Instance.opponentDirection == DirectionEnum.BACKWARD)
        {
            staticParticlePrefabOpponent.transform.position = new Vector3(transform.position.x, transform.position.y,
                                                       transform.position.z - 2);
        }

        foreach (RedPlayer player in lane.playersList)
        {
            if(player.checkIfPlayerReadyToSpawn(simulationDT) && player.IsMe != isMe 
                && player.getDistanceCovered() >= (GameConst.TOTAL_LANE_DIST - spellProp.range))
            {
                player.setHealth(0,simulationDT);
                if(!player.spellParticleObj.ContainsKey(parsedCharId))
                {

                    GameObject ParticleObj = addSpellParticleToPlayer(player, GameManager.Instance.explosionPrefab);
                    ParticleObj.transform.position = player.transform.position;
                }
            }
        }
    }

    /// <summary>
    /// Creates the lane effect once, from the own or the opponent prefab according to isMe, and
    /// parents it to the spell; later calls do nothing because spellParticleLaneWise is then
    /// non-null.
    /// </summary>
    private void updateLaneParticlePrefab(GameObject m_prafab_,GameObject opponent_prefab_,bool isRotationEnabled_ = false)
    {
        if (spellParticleLaneWise == null)
        {
            if (isMe)
            {
                spellParticleLaneWise = Instantiate(m_prafab_) as GameObject;
            }
            else
            {
                spellParticleLaneWise = Instantiate(opponent_prefab_) as GameObject;
            }
            // Takes the spell's x and y but keeps the prefab's own z.
            spellParticleLaneWise.transform.position = new Vector3(transform.position.x, transform.position.y,
                                                       spellParticleLaneWise.transform.position.z);
            spellParticleLaneWise.SetActive(true);
            spellParticleLaneWise.transform.SetParent(transform);

            // Effects are turned around when the spell's side runs against the local direction,
            // that is forward with an opponent spell or backward with an own spell: each direct
            // child of the spell gets a y rotation of 180. The effect is then snapped to the
            // spell's origin, replacing the position set above.
            if (isRotationEnabled_)
            {
                if ((GameManager.Instance.m_direction == DirectionEnum.FORWARD && !isMe) 
                    || (GameManager.Instance.m_direction == DirectionEnum.BACKWARD && isMe))
                {
                    foreach (Transform childObj in transform)
                    {
                        Quaternion Roatation = childObj.rotation;
                        Roatation.eulerAngles = new Vector3(Roatation.eulerAngles.x, 180, Roatation.eulerAngles.z);
                        childObj.rotation = Roatation;
                    }
                }
                spellParticleLaneWise.transform.localPosition = Vector3.zero;
            }
        }
        else
        {
        }
    }

    /// <summary>
    /// Cuts the health of spawned enemies in this lane through reduceDamageFactorHealth with
    /// spellProp.damage on each call; the effect is created and moved first.
    /// </summary>
    public void updatePoison(Dictionary<int, Lane> laneList, int simulationDT)
    {
        int laneId = getLaneId();
        Lane lane = null;
        updateLaneParticlePrefab(GameManager.Instance.poisionPrefab
             , GameManager.Instance.poisionPrefabOpponent);
        animateSpell(simulationDT);
        if (!laneList.TryGetValue(laneId, out lane))
            return;
        foreach (RedPlayer player in lane.playersList)
        {
            if (player.checkIfPlayerReadyToSpawn(simulationDT) && player.IsMe != isMe)
                player.reduceDamageFactorHealth(spellProp.damage,simulationDT);
        }
    }

    /// <summary>
    /// Works like updateCarpetBomb but only within this spell's lane.
    /// </summary>
    public void updateBomb(Dictionary<int, Lane> laneList, int simulationDT)
    {
        int laneId = getLaneId();
        Lane lane = null;
        if (!laneList.TryGetValue(laneId, out lane))
            return;
        foreach (RedPlayer player in lane.playersList)
        {
            if (player.checkIfPlayerReadyToSpawn(simulationDT) && player.IsMe != isMe)
            {
                player.underAttack(spellProp.Factor,simulationDT);


                if(!player.spellParticleObj.ContainsKey(parsedCharId))
                { 
                GameObject ParticleObj = addSpellParticleToPlayer(player, GameManager.Instance.explosionPrefab);
                ParticleObj.transform.position = player.transform.position;
                    AudioManager.getInstance().playExplosionAudio();

                }
            }
        }
    }

    /// <summary>
    /// Instantiates the prefab at the player even when the key already exists, but registers it
    /// under parsedCharId only if the key is absent; the callers check the key before calling.
    /// </summary>
    private GameObject addSpellParticleToPlayer(RedPlayer player_,GameObject particlePrefab)
    {
        GameObject particleObj_ =  Instantiate(particlePrefab) as GameObject;
        particleObj_.transform.position = player_.transform.position;
        if (!player_.spellParticleObj.ContainsKey(parsedCharId))
        {
            player_.spellParticleObj.Add(parsedCharId, particleObj_);
        }
        return particleObj_;

    }

    /// <summary>
    /// Slows spawned enemies in this lane by Factor percent of their current speed, so speed 100
    /// with Factor 30 becomes 70. The cut is taken from the current speed on every call, and
    /// ResetCharacterProp restores the initial value.
    /// </summary>
    public void updateWindSpell(Dictionary<int, Lane> laneList, int simulationDT)
    {
        updateLaneParticlePrefab(GameManager.Instance.stormPfxPrefab, GameManager.Instance.stormPfxPrefabOpponent, isRotationEnabled_:true);
        animateSpell(simulationDT);
        int laneId = getLaneId();
        Lane lane = null;
        if (!laneList.TryGetValue(laneId, out lane))
            return;
        foreach (RedPlayer player in lane.playersList)
        {
            if (player.checkIfPlayerReadyToSpawn(simulationDT) && player.IsMe != isMe)
            {
                player.setMoveSpeed(player.getMoveSpeed() - (spellProp.Factor * player.getMoveSpeed()) / 100);
                player.updateAnimationSpeed();

            }
        }
    }

    /// <summary>
    /// Raises the move speed of spawned allies by Factor percent and their damage per delta by
    /// damage percent, each taken from the current value on every call, and attaches a speed effect
    /// once.
    /// </summary>
    public void updateSpeedUp(Dictionary<int, Lane> laneList, int simulationDT)
    {
        int laneId = getLaneId();
        Lane lane = null;
        if (!laneList.TryGetValue(laneId, out lane))
            return;
        foreach (RedPlayer player in lane.playersList)
        {
            if (player.checkIfPlayerReadyToSpawn(simulationDT) && player.IsMe == isMe)
            {
                player.setMoveSpeed(player.getMoveSpeed() + (spellProp.Factor * player.getMoveSpeed()) / 100);
                player.setDamagePerDelta(player.getDamagePerDelta() + ((spellProp.damage * player.getDamagePerDelta()) / 100));
                player.updateAnimationSpeed();

                if(!player.spellParticleObj.ContainsKey(parsedCharId))
                {
                    GameObject ParticleObj = null;
                    // Units moving toward negative z get the back prefab and all others the front
                    // one; the effect is parented to the unit one unit above its origin and tagged
                    // with powerUpAnimTag.
                    if (player.getDirection().z < 0)
                    {
                         ParticleObj =  addSpellParticleToPlayer(player, GameManager.Instance.speedAnimPrefabBack);
                    }
                    else 
                    {
                        ParticleObj =  addSpellParticleToPlayer(player, GameManager.Instance.speedAnimPrefabFront);
                    }

                    ParticleObj.transform.SetParent(player.transform);
                    ParticleObj.transform.localPosition = new Vector3(0, 1, 0);
                    ParticleObj.SetActive(true);
                    ParticleObj.tag = GameConst.powerUpAnimTag;
                }
            }
        }
    }

    /// <summary>
    /// Hides the spell and lets its effects fade out. Each effect is moved under the GameManager so
    /// it outlives this object, stops emitting, and is destroyed after 3 seconds, or after 0.2
    /// seconds for freeze.
    /// </summary>
    public void DestroySpell()
    {
        gameObject.SetActive(false);
        if (spellParticleLaneWise != null)
        {
            spellParticleLaneWise.transform.SetParent(GameManager.Instance.transform);
            disableEmit(spellParticleLaneWise);
            float time_ = 3;
            if (spellProp.spellType == SpellType.FREEZE)
            {
                time_ = 0.2f;
            }
            Destroy(spellParticleLaneWise, time_);
        }

        if(movingParticlePrefab != null)
        {
            movingParticlePrefab.transform.SetParent(GameManager.Instance.transform);
            disableEmit(movingParticlePrefab);
            float time_ = 3;
            if (spellProp.spellType == SpellType.FREEZE)
            {
                time_ = 0.2f;
            }

            Destroy(movingParticlePrefab, time_);
            movingParticlePrefab = null;
        }

    }

    /// <summary>
    /// Turns off emission on the ellipsoid emitter of the object and on the one
    /// GetComponentInChildren finds, if either exists.
    /// </summary>
    private void disableEmit(GameObject obj_)
    {
        if (obj_.GetComponent<EllipsoidParticleEmitter>() != null)
        {
            obj_.GetComponent<EllipsoidParticleEmitter>().emit = false;
        }

        if (obj_.GetComponentInChildren<EllipsoidParticleEmitter>() != null)
        {
            obj_.GetComponentInChildren<EllipsoidParticleEmitter>().emit = false;
        }
    }

    /// <summary>
    /// Restores the stats a spell type changed: initial move speed for WIND, initial speed and
    /// damage per delta for SPEED_UP, and unfreezing for FREEZE. All other types leave the unit
    /// unchanged here.
    /// </summary>
    public void ResetCharacterProp(RedPlayer player_,int simulationDt_)
    {
        switch (spellProp.spellType)
        {
            case SpellType.NONE:
                break;
            case SpellType.POISON:
                //nothing
                break;
            case SpellType.LANE_BOMB:
                //nothing
                break;
            case SpellType.WIND:
                //set player speed
                player_.setMoveSpeed(player_.getInitialMoveSpeed());
                break;
            case SpellType.MIRROR:
                break;
            case SpellType.SPEED_UP:
                //set player speed
                player_.setMoveSpeed(player_.getInitialMoveSpeed());
                player_.setDamagePerDelta(player_.getInitialDamagePerDelta());
                break;
            case SpellType.SHIELD:
                break;
            case SpellType.CARPET_BOMB:
                break;
            case SpellType.HEALTH2X:
                break;
            case SpellType.FREEZE:
                player_.freezeSimulation(false);
                break;
        }
       
    }

    /// <summary>
    /// Once the spell has expired, removes this spell's entry from the unit's spellParticleObj. The
    /// effect is hidden first, except for LANE_BOMB, CARPET_BOMB and SHIELD explosions, which are
    /// only unregistered.
    /// </summary>
    public void resetCharacterParticle(RedPlayer player_,int simulationDt_)
    {
        if (isSpellDestroyed(simulationDt_) && player_.spellParticleObj.ContainsKey(parsedCharId))
        {
            if(getSpellType() != SpellType.LANE_BOMB 
                && getSpellType() != SpellType.CARPET_BOMB 
                && getSpellType() != SpellType.SHIELD)
            {
                player_.spellParticleObj[parsedCharId].SetActive(false);

            }
            player_.updateAnimationSpeed();
            player_.spellParticleObj.Remove(parsedCharId);
         
        }

    }

    public override void draw()
    {
    }

    private void SpeedUpUpdate()
    {
        addAllMyPlayerInLaneToTarget(LaneId);
        SpeedUpStart();
    }

    private void SpeedUpStart()
    {
        foreach (RedPlayer player in MyPlayerList)
        {
            SpeedUpStart(player);
        }
    }

    private void SpeedUpStart(RedPlayer target_)
    {

    }

    private void freezUpdate()
    {
    }

    private void freezeStart()
    {
    }

    private void SpeedSpellDestroyed()
    {
        gameObject.SetActive(false);
    }

    private void MissileSpellDestroyed()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Moves the moving effect from the impact z to particleEndPos over spellProp.duration, and
    /// Vector3.Lerp clamps the fraction to 0..1. With startTime 3000, duration 2000 and time 4000
    /// the fraction is 0.5, so a path from z 1000 to 10000 gives 5500, which becomes world z 5.5.
    /// </summary>
    public void animateSpell(int currentDt_)
    { 
        if (movingParticlePrefab != null && spellProp !=null)
        {
            float fracJourney = (float)(currentDt_ - startTime) / spellProp.duration;
            Vector3 currentPos = Vector3.Lerp(new Vector3(particleEndPos.x,particleEndPos.y, pointOfImpact.z), particleEndPos, fracJourney);

            movingParticlePrefab.transform.position = new Vector3(currentPos.x / 1000, currentPos.y, currentPos.z / 1000);
        }
    }


}
