/*
 * Lists the spell cards from CharacterUIManager's character map in two grids, unlocked and locked,
 * shows an "unlocked/total" count, and sizes the scroll content to fit both grids. Start builds
 * the grids once and subscribes to MainApp's unlock event. CharacterUIManager's update event
 * refreshes a single card in place through the map from id to SpellElement. An unlock event
 * instead destroys both grids and rebuilds them from the character map, so createlayOutGrp resets
 * the id map and counters before building. openCharDetailOnDeeplink finds a card by id, opens it
 * and scrolls the container to it.
 */
using System;
using System.Collections.Generic;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using NordaVel.Game;
using NordaVel.NetworkInterface;
using NordaVel.Structs;
using UnityEngine;
using UnityEngine.UI;

public class SpellPanel : MonoBehaviour {

	public GameObject spellPrefab;
	public Transform elementContainer;
	public Transform spellGridContainer;
	public Transform lockedSpellParent;
	public Transform unlockedSpellParent;
	public GameObject deviderSpell;
	public Text spellCount;
	private int unlockedSpellCount;
	private int totalSpellCount;
	/// <summary>
	/// Maps a character id to its SpellElement. Dictionary.Add throws on a duplicate id, so the map
	/// must be emptied before any rebuild.
	/// </summary>
	Dictionary<int, SpellElement> m_mapCharIdScript;
	/// <summary>
	/// Created in Awake so it exists before Start builds the grids and before OnDestroy clears it.
	/// </summary>
	void Awake() {
		m_mapCharIdScript = new Dictionary<int, SpellElement>();
	}

	void Start () {
		if(MainApp.m_mainApp != null)
		{
			MainApp.m_mainApp.OnCharUnlock += updateCharState;
		}
		CharacterUIManager.Instance.OnCharacterUpdated += updatelayOut;
		CreateGridLayout(CharacterUIManager.Instance.GetCharacterCompleteMap());
	}

	void OnEnable()
	{

		if(CharacterUIManager.Instance != null)
		{
			CharacterUIManager.Instance.OnCharacterUpdated += updatelayOut;
		}
		// Scrolls the container back to the top every time the panel is shown.
		elementContainer.localPosition = new Vector3(elementContainer.localPosition.x,0,elementContainer.localPosition.z);
	}

	void OnDestroy()
	{
		m_mapCharIdScript.Clear();
		if(MainApp.m_mainApp != null)
		{
			MainApp.m_mainApp.OnCharUnlock -= updateCharState;
		}
		if(CharacterUIManager.Instance != null)
		{
			CharacterUIManager.Instance.OnCharacterUpdated -= updatelayOut;
		}
	}

	void OnDisable()
	{
		if(CharacterUIManager.Instance != null)
		{
			CharacterUIManager.Instance.OnCharacterUpdated -= updatelayOut;
		}
	}

	private void createlayOut(object sender, EventArgs e)
	{
		createlayOutGrp ();

	}

	/// <summary>
	/// Clears the id map so rebuilt cards can be added again, and zeroes the counters so the count
	/// text starts over.
	/// </summary>
	void createlayOutGrp()
	{
		m_mapCharIdScript.Clear();
		unlockedSpellCount = 0;
		totalSpellCount = 0;
		CreateGridLayout(CharacterUIManager.Instance.GetCharacterCompleteMap());
	}

	void CreateGridLayout(Dictionary<int, NordaVelCharacterDetailsStruct> characterDetailMap)
	{
		// A null or empty map leaves the grids and layout sizes exactly as they were.
		if(characterDetailMap == null)
		{
			return;
		}

		if(characterDetailMap.Count == 0)
		{
			return;
		}

		foreach(KeyValuePair<int, NordaVelCharacterDetailsStruct> character in characterDetailMap)
		{
			InstantiateCardDeckElement(character.Key, character.Value);
		}
		ResizeLayout();
	}

	/// <summary>
	/// Ceiling division by the grid's constraintCount; a count of zero or less returns 0 before the
	/// GridLayoutGroup is read.
	/// </summary>
	private int getRowCount(int elementCount,Transform trans)
	{
		if(elementCount <= 0)
		{
			return 0;
		}

		int rows = 0;
		if(elementCount % trans.GetComponent<GridLayoutGroup>().constraintCount == 0 )
		{
			rows = elementCount / trans.GetComponent<GridLayoutGroup>().constraintCount;
		}
		else
		{
			rows = elementCount / trans.GetComponent<GridLayoutGroup>().constraintCount + 1;
		}
		return rows;
	}

	void InstantiateCardDeckElement(int id, NordaVelCharacterDetailsStruct data)
	{

		// Only SPELL entries get a card; other element types are neither shown nor counted.
		if (data.elementType == ElementType.SPELL) 
		{
			GameObject newElement = Instantiate(spellPrefab);
			// Compares the enum's name to "locked"; every other state goes to the unlocked grid
			// and is counted as unlocked.
			if (data.m_lockState.ToString () == "locked") {
				newElement.transform.SetParent (lockedSpellParent);
			} else {
				newElement.transform.SetParent (unlockedSpellParent);
				unlockedSpellCount++;
			}
			// openCharDetailOnDeeplink relies on this name to find unlocked cards.
			newElement.name = "spellDeck"+id;
			newElement.transform.localScale = new Vector3(1f, 1f, 1f);
			SpellElement newscript=newElement.GetComponent<SpellElement>();
			newscript.SetElementData(data);
			m_mapCharIdScript.Add(id,newscript);
			newElement.SetActive(true);
			totalSpellCount++;
			// Rewritten after each card, so once the loop finishes it shows the final tally; for
			// example, 3 unlocked out of 5 spells gives "3/5".
			spellCount.text = unlockedSpellCount+"/"+totalSpellCount;

		}

	}

	/// <summary>
	/// Searches the locked grid by each element's character id, then the unlocked grid by name. A
	/// match in either grid opens the card and moves the container to the card's getPosY.
	/// </summary>
	public void openCharDetailOnDeeplink(int currentId)
	{
		foreach (Transform content in lockedSpellParent) {
			int charId = content.GetComponent<SpellElement>().getCharId();
			if(charId == currentId)
			{
				content.GetComponent<SpellElement>().onCharacterClick();
				elementContainer.localPosition = new Vector3(elementContainer.localPosition.x,content.GetComponent<SpellElement>().getPosY(),elementContainer.localPosition.z);
			}

		}

		// Looks up the unlocked grid by the "spellDeck" name prefix used for elements here.
		Transform card = unlockedSpellParent.Find("spellDeck"+currentId);
		if(card != null)
		{
			card.GetComponent<SpellElement>().onCharacterClick();
			elementContainer.localPosition = new Vector3(elementContainer.localPosition.x,card.GetComponent<SpellElement>().getPosY(),elementContainer.localPosition.z);
		}
	}


	/// <summary>
	/// lockRows holds the row count of the unlocked grid, and unLockRows holds the rows of both
	/// grids. The grid height is total rows × (spacing + prefab height) + 200. The divider sits 120
	/// below the unlocked rows: for example, 2 rows with spacing 20 and cells of 180 put it at
	/// -520. The outer container is 50 taller than the grid.
	/// </summary>
	private void ResizeLayout()
	{
		int lockRows = getRowCount(unlockedSpellParent.childCount,unlockedSpellParent);
		int unLockRows = getRowCount(lockedSpellParent.childCount,lockedSpellParent)+lockRows;
		RectTransform trans = spellGridContainer.GetComponent<RectTransform>();
		trans.sizeDelta = new Vector2(trans.sizeDelta.x,(unLockRows)*(lockedSpellParent.GetComponent<GridLayoutGroup>().spacing.y + spellPrefab.transform.GetComponent<RectTransform>().rect.height)+200);
		deviderSpell.GetComponent<RectTransform>().anchoredPosition = new Vector2(deviderSpell.GetComponent<RectTransform>().anchoredPosition.x,-((lockRows*unlockedSpellParent.GetComponent<GridLayoutGroup>().spacing.y + lockRows *unlockedSpellParent.GetComponent<GridLayoutGroup>().cellSize.y)+120));
		elementContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(elementContainer.GetComponent<RectTransform>().sizeDelta.x,trans.rect.height+50);


	}

	private void updatelayOut(object sender, GenericEventArgs1<int> e)
	{

		updateDeckElement(e.data_,CharacterUIManager.Instance.GetcharcterDataObject(e.data_));

	}

	/// <summary>
	/// Ids missing from the map, such as non-spell characters, are ignored.
	/// </summary>
	private void updateDeckElement(int id, NordaVelCharacterDetailsStruct data)
	{
		SpellElement currentCharacter;
		if( m_mapCharIdScript.TryGetValue(id, out currentCharacter) )
		{
			currentCharacter.SetElementData(data);
		}

	}
		
	/// <summary>
	/// Marks each newly unlocked card's element in the locked grid as unlocked, then destroys both
	/// grids and rebuilds them from CharacterUIManager's current map.
	/// </summary>
	private void updateCharState(object sender, GenericEventArgs1<List<CardCharacter>> e)
	{
		foreach(CardCharacter c in e.data_)
		{
			foreach(Transform content in lockedSpellParent.transform)
			{
				int charId = content.GetComponent<SpellElement>().getCharId();
				if(charId == Convert.ToInt32(c.cardId))
				{
					content.GetComponent<SpellElement>().setLockState(NordaVelCharacterDetailsStruct.ELockState.unlocked);
				}
			}
		}
		NGUITools.DestroyChildren(lockedSpellParent);
		NGUITools.DestroyChildren(unlockedSpellParent);
		createlayOutGrp ();
	}

}
