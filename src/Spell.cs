using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Settings for one spell: lane count, duration, range, damage, factor and deploy and spell types.
/// </summary>
public class SpellProperty
{
    public int laneCount;
    public int duration;
    public int range;
    public int Factor;
    public int damage;
    public DeployType deployType;
    public SpellType spellType;
}

/// <summary>
/// Base for spells, holding two lists without duplicates, one of targets and one of same-side
/// players, plus a start time and duration that define when the spell is live. Subclasses supply
/// Initialize, the per-step m_Update and draw. This class never creates the lists, so a subclass
/// has to assign them before the add or remove calls.
/// </summary>
public abstract class Spell : MonoBehaviour
{
    public bool isStartCalled { get; private set; }
    public long startTime;
    protected int LaneId;
    protected Vector3 pointOfImpact;
    protected SpellProperty spellProp;
    protected List<RedPlayer> targetList;
    protected List<RedPlayer> MyPlayerList;
    protected bool isMe;
    protected string charID;
    
    private void Start()
    {
        isStartCalled = true;
    }

    public void addTarget(RedPlayer target_)
    {
        if (!targetList.Contains(target_))
        {
            targetList.Add(target_);
        }
    }

    public void removeTarget(RedPlayer target_)
    {
      if (targetList.Contains(target_))
      {
        targetList.Remove(target_);
      }
    }

    protected void addAllOpponentInLaneToTarget(int laneId_)
    {
    }

    public void addMyPlayer(RedPlayer m_player_)
    {
      if (!MyPlayerList.Contains(m_player_))
      {
        MyPlayerList.Add(m_player_);  
      }
    }

    public void removeMyPlayer(RedPlayer target_)
    {
      if (MyPlayerList.Contains(target_))
      {
        MyPlayerList.Remove(target_);
      }
    }

    protected void addAllMyPlayerInLaneToTarget(int laneId_)
    {
      // Players come from the manager's list for the LaneId field, and only those whose IsMe
      // matches this spell's side are added.
      List<RedPlayer> m_player_ = GameManager.Instance.getPlayerListFromBuildingId(LaneId);
      foreach (var player_ in m_player_)
      {
        if (player_.IsMe == isMe)
        {
          addMyPlayer(player_);
        }
      }
    }

    public bool isReadyToSpawn(long currentDt_)
    {
        // Inclusive, so a spell is ready at exactly its start time.
        if (startTime <= currentDt_)
        {
            return true;
        }

        return false;
    }

    public bool isSpellDestroyed(long currentDt_)
    {
        // Duration is cast to long before the addition. For example, a start of 1000 and a
        // duration of 300 give true from time 1300 on.
        bool shouldDestroy = (startTime + (long) spellProp.duration <= currentDt_);
        return shouldDestroy;
    }

    public int getLaneId()
    {
        return LaneId;
    }

    public string getCharacterId()
    {
        return charID;
    }

    public abstract void Initialize(long startTime_, SpellProperty spellProp_, Vector3 position_, int BuildingId_, bool isMe_,string charid_, int deployTime, Vector3 dir_,string name);
    public abstract void m_Update(Dictionary<int, Lane> laneList,int dt_);
    public abstract void draw();
}
