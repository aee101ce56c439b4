/*
 * Keeps the on-screen copy of one simulated unit in step with its simulation state, reading from
 * the shared GameManager. Initialize loads stats from a playerInfo, and Start finds untagged child
 * objects and places the health bar on one of two attach points. Each m_Update calls drawObject,
 * which blends between the last and current simulated positions in integer units, scales them into
 * world units and refreshes the health text and bar. ResetToDT rolls position, health, visibility
 * and score back to a saved simulation time. Start reads totalHealth and charLevel, which only
 * Initialize sets here, so Initialize has to run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class RedPlayer : Character
{
  protected Transform healthBarTransform;
  public GameObject healthBar;
  /// <summary>
  /// Replaced by a new empty dictionary on every Initialize call.
  /// </summary>
  public Dictionary<int, GameObject> spellParticleObj;

  /// <summary>
  /// Slots are filled in child order by initializeHealthDots, up to the ten the array holds.
  /// </summary>
  private SpriteRenderer[] healthSprites;
  private Color whiteOpaque;
  private Color whiteSemiTransparent;

  public Transform attackPointBack;
  public Transform attackPointFront;
  /// <summary>
  /// Health one dot stands for; drawHealthDots divides current health by it.
  /// </summary>
  private float singleDotHealthValue;
  private Sprite healthFillSprite;
  public TextMesh levelTextMesh;
  public TextMesh healthText;
  public ShowCardIndexSpawned cardInfoSpawnedScript;
  private int charLevel;
  /// <summary>
  /// Maximum health from playerInfo, used as the denominator for the health text and the bar width.
  /// </summary>
  private int totalHealth;
  public GameObject healthBarSprite;
  
  
  // Start is called before the first frame update
  void Start()
  {
    m_Start();
    // The size of 10 matches the cap at which initializeHealthDots stops collecting renderers.
    healthSprites = new SpriteRenderer[10];
    setMissingObjects();
    if (healthBar != null)
    {
      setHealthText(health);
      // Only the x scale changes with health, so the bar shrinks toward its pivot. For example, 30
      // of 120 health gives an x scale of 0.25.
      healthBarSprite.transform.localScale = new Vector3((float) health / totalHealth, healthBarSprite.transform.localScale.y, 
        healthBarSprite.transform.localScale.z);
      setLevelText(charLevel);
      /* Attach HealthBar to the attach point */
      if (GameManager.Instance.m_direction == DirectionEnum.FORWARD)
      {
        // Positive z movement selects the back attach point when the manager's direction is
        // FORWARD and the front one otherwise, so each side's bar keeps the same slot whichever
        // way the board faces.
        if (direction.z > 0)
        {
          /* set as player 1 */
          healthBar.transform.SetParent(attackPointBack.transform);
        }
        else
        {
          /* set as player 2 */
          healthBar.transform.SetParent(attackPointFront.transform);
        }
      }
      else
      {
        if (direction.z > 0)
        {
          /* set as player 2 */
          healthBar.transform.SetParent(attackPointFront.transform);
        }
        else
        {
          /* set as player 1 */
          healthBar.transform.SetParent(attackPointBack.transform);
        }
      }
      // Zeroing the local position after reparenting puts the bar exactly on the chosen attach
      // point.
      healthBar.transform.localPosition = Vector3.zero;
    }
    whiteOpaque = Color.white;
    whiteSemiTransparent = Color.white;
    // Same white with alpha 0.5, used for a partly filled health dot.
    whiteSemiTransparent.a = 0.5f;
  }
  
  /* Set Level Text */
  private void setLevelText(int levelValue_)
  {
    levelTextMesh.text = levelValue_.ToString();
  }

  /*Set Value Health Before Decimal and After decimal*/
  private void setHealthText(int healthValue_)
  {
    healthText.text = healthValue_ + "/" + totalHealth;
  }
  
  /*Initialize List of Single Health Dot after calculating
    In order to increase performance score
    we should initialize all healthSprites
  */
  private void initializeHealthDots()
  {
    int counter = 0;
    if (healthBar != null)
    {
      // Enumerating a Transform visits its direct children only, in hierarchy order.
      foreach (Transform obj in healthBar.transform)
      {
        SpriteRenderer objSpriteRdr = obj.GetComponent<SpriteRenderer>();
        if (objSpriteRdr != null)
        {
          healthSprites[counter] = objSpriteRdr;
          counter++;
          if (counter >= 10)
          {
            break;
          }
        }
      }

      /* Set Level Text */
      if (levelTextMesh != null)
      {
        var levelTextCanvas = levelTextMesh.transform.parent.transform;
        levelTextCanvas.position = new Vector3(healthSprites[0].transform.position.x,
          healthSprites[0].transform.position.y, healthSprites[0].transform.position.z);
        // The level label is moved to the first dot's world position, then given a local z of -0.1
        // so it draws in front of that dot.
        levelTextCanvas.localPosition = new Vector3(levelTextCanvas.localPosition.x, levelTextCanvas.localPosition.y, -0.1f);
        levelTextMesh.text = charLevel.ToString();
      }

      /* Attach HealthBar to the attach point */
      if (GameManager.Instance.m_direction == DirectionEnum.FORWARD)
      {
        if (direction.z > 0)
        {
          /* set as player 1 */
          healthBar.transform.SetParent(attackPointBack.transform);
        }
        else
        {
          /* set as player 2 */
          healthBar.transform.SetParent(attackPointFront.transform);
        }
      }
      else
      {
        if (direction.z > 0)
        {
          /* set as player 2 */
          healthBar.transform.SetParent(attackPointFront.transform);
        }
        else
        {
          /* set as player 1 */
          healthBar.transform.SetParent(attackPointBack.transform);
        }
      }
      healthBar.transform.localPosition = Vector3.zero;
    }
  }

  /* Set var values to components */
  private void setMissingObjects()
  {
    // Text meshes are found by tag only when no level text is assigned, and the health text is
    // taken only if it is still unset.
    if (levelTextMesh == null)
    {
      /*Set Level Mesh*/
      TextMesh[] textMeshs = GetComponentsInChildren<TextMesh>();
      foreach (TextMesh textMesh_ in textMeshs)
      {
        if (textMesh_.CompareTag("charleveltext"))
        {
          levelTextMesh = textMesh_;
        } else if (textMesh_.CompareTag("healthtext"))
        {
          if (healthText == null)
          {
            healthText = textMesh_;
          }
        }
      }
    }
    /*Find Gameobject in childs and attach it to Props*/
    foreach (Transform appendage in transform)
    {
      // Searches direct children only, matching each child against four tags.
      if (appendage.CompareTag("attachpointback"))
      {
        attackPointBack = appendage;
      } 
      else if (appendage.CompareTag("attachpointfront"))
      {
        attackPointFront = appendage;
      } else if (appendage.CompareTag("showcardinfo"))
      {
        cardInfoSpawnedScript = appendage.GetComponent<ShowCardIndexSpawned>();
      }
      else if (appendage.CompareTag("healthbar"))
      {
        if (healthBar == null)
        {
          foreach (Transform objheal in appendage)
          {
            if (appendage.CompareTag("healthbar"))
            {
              healthBar = appendage.gameObject;
            }
          }
        }
      }
    }
  }

  public void ThrowWeapon() {
  }
  public void Fight(RedPlayer oppo_, int dt_)
  {
    // Damage is only taken while the opponent is still simulating.
    if (oppo_.shouldSimulate)
    {
      underAttack(oppo_.damagePerSecond, dt_);
    }

    if (animationController != null)
    {
      animationController.changeAnimationState(AnimationStateEnum.FIGHT, 1f, false);
    }

    // Setting the blend start to the current position makes the drawn position stand still during
    // the fight.
    endPosDelta = m_position;
  }

  public override void m_Update(float dt)
  {
    // The dt argument is ignored; the time used is the manager's interval-aligned simulation time.
    DrawObject(GameManager.Instance.getTimeAccordingToInterval());
  }
  

  public void DrawObject(int lastSimulationDT)
  {
    if (isStartCalled)
    {
      drawObject(lastSimulationDT);
    }
  }

  public void ResetToDT(int resetDt_)
  {    
    // trackPlayerState is keyed by simulation time, and only an exact match restores saved state.
    if (trackPlayerState.ContainsKey(resetDt_))
    {
      SavedData savedData;
      trackPlayerState.TryGetValue(resetDt_, out savedData);
      m_position = savedData.position;
      setHealth(savedData.health, resetDt_);
      // A unit that is alive at the restored time is shown again and re-registered with the
      // manager's debug list; a dead one is hidden.
      if (!isDead())
      {
        GameManager.Instance.addToDebugList(this);
        isObjectActivated = true;
        gameObject.SetActive(true);
        
      }
      else
      {
        isObjectActivated = false;
        gameObject.SetActive(false);
      }

      GameManager.Instance.resetScore(savedData.myScore, savedData.opponentScore, buildingId);
    }
    else
    {
      // Without a saved entry, only position and health go back to their spawn values; visibility
      // and score stay as they are.
      m_position = initialPos;
      health = initialHealth;
    }
  }

  private void activateCardInfoFromSpawn(List<int> cardIndexList_, string combName_)
  {
    // Only an opponent's unit shows the spawned card info; keepEnable(true) stops the panel's
    // Start from hiding it again.
    if (!IsMe)
    {
      if (cardInfoSpawnedScript != null)
      {
        cardInfoSpawnedScript.setInfo(cardIndexList_, combName_);
        cardInfoSpawnedScript.gameObject.SetActive(true);
        cardInfoSpawnedScript.keepEnable(true);
      }
    }
    else
    {
      if (cardInfoSpawnedScript != null)
      {
        cardInfoSpawnedScript.keepEnable(false);
        cardInfoSpawnedScript.gameObject.SetActive(false);
      }
    }
  }

  /* Change Side Of the player and its attributes */
  public void changeTeam(Vector3 newDirection_, bool isMe_)
  {
    direction = newDirection_;
    IsMe = isMe_;
  }

  private void hideCardInfoFromSpawn()
  {
    if (cardInfoSpawnedScript != null)
    {
      if (cardInfoSpawnedScript.gameObject.activeInHierarchy)
      {
        cardInfoSpawnedScript.deactivateInfo();
      }
    }
  }

  /// <summary>
  /// Stores the stats from info_ and spawn settings; the initial copies of speed, damage, position
  /// and health are what ResetToDT falls back to.
  /// </summary>
  public void Initialize(bool IsMe_, Vector3 position_, Vector3 direction_, int buildingID_, playerInfo info_,
    int startReadyTime_, string id_, bool isSpawnFromSpecialChar_, int elementId_, bool isAddedFromServer_, 
    List<int> cardIndexList_, string combName_)
  {
    shouldSimulate = true;
    IsAddedFromServer = isAddedFromServer_;
    elementId = elementId_;
    isSpawnFromSpecialCharacter = isSpawnFromSpecialChar_;
    healthFillSprite = GameManager.Instance.fillHealthSprite;

    if (animationController != null)
    {
      animationController.setInfo(IsMe_, AnimationController.animationTypeEnum.MECHANIM, "State");
    }

    // totalHealth and initialHealth both come from info_.health, so a unit starts at full health.
    totalHealth = info_.health;
    character_id = id_;
    scoreToAdd = info_.scoreAdded;
    isObjectActivated = true;
    initialPos = position_;
    m_position = position_;
    endPosDelta = position_;
    direction = direction_;
    speedPerFrame = info_.speed;
    initialSpeedPerFrame = speedPerFrame;
    initialDamagePerSecond = info_.attackCapacity;
    damagePerSecond = info_.attackCapacity;
    setHealth(info_.health, startReadyTime_);
    initialHealth = info_.health;
    StartReadyStateTime = startReadyTime_;
    buildingId = buildingID_;
    charLevel = info_.charLevel;
    IsMe = IsMe_;
    updateAnimationSpeed();
    spellParticleObj = new Dictionary<int, GameObject>();
    setSingleDotHealthValue(GameManager.Instance.singleHealthDotValue);

    
    if (levelTextMesh != null) {
      levelTextMesh.text = info_.charLevel.ToString();
    }

    activateCardInfoFromSpawn(cardIndexList_, combName_);
  }

  public bool checkIfPlayerReadyToSpawn(long dt_, bool shouldIncludeSpawnDt = true)
  {
    // With the spawn time included, the unit is ready at exactly StartReadyStateTime. For example,
    // with a ready time of 500, a time of 500 gives true here but false in the other branch.
    if (shouldIncludeSpawnDt)
    {
      if (dt_ >= StartReadyStateTime)
      {
        return true;
      }
    }
    else
    {
      if (dt_ > StartReadyStateTime)
      {
        return true;
      }
    }

    return false;
  }

  protected void drawObject(int lastSimulationDT)
  {
    // Spells are not drawn by this method.
    if (elementType != ElementType.SPELL)
    {
      // The spawn card info is hidden once the unit has covered more than 1000 distance units.
      if (getDistanceCovered() > 1000)
      {
        hideCardInfoFromSpawn();
      }
      if (checkIfPlayerReadyToSpawn(lastSimulationDT, true))
      {
        // Blend fraction is the time elapsed past the last simulation step divided by the step
        // length. For example, 1250 minus 1200 over a step of 100 gives 0.5, halfway from
        // endPosDelta to m_position.
        float tempTime = (float) (GameManager.Instance.dtMilliLong -
                                  GameManager.Instance.getTimeAccordingToInterval()) / GameManager.Instance
                           .deltaTimeSimulation;
        // Only the upper end is clamped, so the drawn position never runs past the current
        // simulated one.
        if (tempTime > 1)
        {
          tempTime = 1;
        }

        m_position_Anim = Vector3.Lerp(endPosDelta, m_position, tempTime);
      }
      else
      {
        m_position_Anim = m_position;
      }
      // Own units are lifted by 1 simulation unit on y, which is 0.001 in world units.
      if (IsMe) {
        m_position_Anim.y+=1;
      }
      // Simulation positions are in thousandths of a world unit. For example, x = 2500 places the
      // unit at 2.5.
      transform.position = new Vector3((m_position_Anim.x / 1000), (m_position_Anim.y / 1000), (m_position_Anim.z / 1000));

      drawHealth();
      // SetActive is called only when the stored activation flag differs from the object's current
      // state.
      if (gameObject.activeSelf != isObjectActivated)
      {
        gameObject.SetActive(isObjectActivated);
      }

      if (animationController != null)
      {
        animationController.m_update(shouldSimulate);
      }
    }
  }

  private void drawHealthDots()
  {
    try
    {
      // For example, health 35 with 10 per dot gives 3.5, so three dots are full and a fourth is
      // drawn semi-transparent.
      float fillQuantum = health / singleDotHealthValue;
      int clippedFillQuantum = (int) fillQuantum;
      int dotHalfFilled = (float) fillQuantum % 1 == 0 ? 0 : 1;

      if (healthSprites != null)
      {
        int i = 0;
        
        //Reset elements
        for (i = 0; i < healthSprites.Length; i++)
        {
          // Every dot is first reset to empty, opaque and hidden so dots left over from higher
          // health do not stay visible.
          healthSprites[i].sprite = GameManager.Instance.emptyHealthSprite;
          healthSprites[i].color = whiteOpaque;
          healthSprites[i].gameObject.SetActive(false);
        }

        // Fill Up Health
        for (i = 0; i < clippedFillQuantum; i++)
        {
          if (i < healthSprites.Length)
          {
            healthSprites[i].sprite = healthFillSprite;
            healthSprites[i].gameObject.SetActive(true);
          }
        }

        /* Fill Half Health*/
        if (dotHalfFilled == 1)
        {
          // i is left one past the last full dot, so the partial dot goes in the next slot if the
          // array has room.
          if (i < healthSprites.Length)
          {
            healthSprites[i].sprite = healthFillSprite;
            healthSprites[i].color = whiteSemiTransparent;
            healthSprites[i].gameObject.SetActive(true);
          }
        }

        if (levelTextMesh != null)
        {
          // The level badge copies the first dot's color, so it turns semi-transparent when health
          // is below one dot.
          levelTextMesh.transform.parent.GetComponent<SpriteRenderer>().color = healthSprites[0].color;
        }
        
      }
    } catch (Exception){}
  }

  private void drawHealth()
  {
    healthText.text = health + "/" + totalHealth;
    // Same text and bar-width calculation as Start, repeated each frame.
    healthBarSprite.transform.localScale = new Vector3((float) health / totalHealth, healthBarSprite.transform.localScale.y, 
      healthBarSprite.transform.localScale.z);
  }

  public void setSingleDotHealthValue(float value_)
  {
    singleDotHealthValue = value_;
  }

  public float getSingleDotHealthValue()
  {
    return singleDotHealthValue;
  }

  public void KillMe()
  {
    Destroy(gameObject);
  }

  public void setHealth2Xsprite(Sprite sprite_) {
    // Replaces the full-dot sprite used by drawHealthDots, which Initialize otherwise sets from
    // the manager.
    healthFillSprite = sprite_;
  }
}
