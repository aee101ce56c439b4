/*
 * Displays one arena card: its name, its unlock cost, a grid of the character cards it unlocks,
 * and its picture. How each part is styled depends on how the arena's id compares with the
 * player's current arena. updateArena must be called first: it records the ids, creates the
 * character elements and then calls updateUi. updateUi sizes the grid from the child count and
 * applies the image. While the card is enabled, it also reapplies the image whenever MainApp
 * raises its arena-image download event.
 */
using UnityEngine;
using UnityEngine.UI;
using NordaVel.Structs;
using NordaVel.NetworkInterface;
using NordaVel.Utils;
using NordaVel.Data;
using NordaVel;
using NordaVel.Helpers;
using libjingleCSharp.Source.talk_base;
using libjingleCSharp.Source.talk_base.TalkEventArgs;
using System;

public class ArenaElement : MonoBehaviour {

	public Text HeadingText;
	public Transform charGrid, charGridBase;
	public GameObject charPrefab, glowImg;
	public Image arenaImg;
	public Text arenaName, upgradeMoney;
	public GameObject cardUnlockText;
	public GameObject trophy,lockedImg;
	private int arenaId;
	private int currentArena;
	private string imgUrl;
	private int charRowCount;
	void OnEnable()
	{
		if(MainApp.m_mainApp != null)
		{
			MainApp.m_mainApp.OnArenaImageDownload +=resetArenaimage;
		}
	}

	void OnDisable()
	{
		if(MainApp.m_mainApp != null)
		{
			MainApp.m_mainApp.OnArenaImageDownload -=resetArenaimage;
		}
	}
	/// <summary>
	/// Sets the grid base height to rows × (grid spacing.y + the base's current height), then sets
	/// the card to that height plus 550. For example, 5 characters at 3 per row, spacing 10 and a
	/// base height of 200 give 2 × 210 = 420 and a card height of 970.
	/// </summary>
	void updateUi(GetArenaDetailStruct arenaDetail)
	{
		
		HeadingText.text = arenaDetail.name;
		arenaName.text = "Arena "+arenaDetail.id;
		trophy.SetActive(false);
		lockedImg.SetActive(false);
		// Any non-empty comngSoon replaces the cost text and keeps the trophy hidden.
		if (!string.IsNullOrEmpty(arenaDetail.comngSoon))
		{
			upgradeMoney.text = "Coming soon";
		}
		else
		{
			upgradeMoney.text = NumberFormatter.FormatNumberWithoutCurrency(arenaDetail.unlockCoin) + "+";
			trophy.SetActive(true);
		}
		float a = charGridBase.GetComponent<RectTransform>().rect.height;
		charGridBase.GetComponent<RectTransform>().sizeDelta = new Vector2(charGridBase.GetComponent<RectTransform>().sizeDelta.x,getRowCount()*(charGrid.GetComponent<GridLayoutGroup>().spacing.y+a));
		this.gameObject.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(this.gameObject.transform.GetComponent<RectTransform>().sizeDelta.x,charGridBase.GetComponent<RectTransform>().sizeDelta.y+550);

		setArenaImage();

	}

	/// <summary>
	/// Ceiling division of the grid's children by constraintCount: 7 children over 3 columns give 3
	/// rows, 6 give 2, and 0 give 0.
	/// </summary>
	public int getRowCount()
	{
		if(charGrid.childCount % charGrid.GetComponent<GridLayoutGroup>().constraintCount == 0 )
		{
			charRowCount = charGrid.childCount / charGrid.GetComponent<GridLayoutGroup>().constraintCount;
		}
		else
		{
			charRowCount = charGrid.childCount / charGrid.GetComponent<GridLayoutGroup>().constraintCount + 1;
		}
		return charRowCount;
	}

	public void updateArena(GetArenaDetailStruct arenaDetail)
	{
		CurrentUser currentUser = MainApp.m_mainApp.CurrentUser;
		// ArenaName must parse as an integer; otherwise Convert.ToInt32 throws.
		currentArena = Convert.ToInt32 (currentUser.ArenaName);
		arenaId = arenaDetail.id;
		imgUrl = arenaDetail.imgUrl;
		if(arenaDetail.characterId.Count <= 0)
		{
			cardUnlockText.SetActive(false);
		}
		foreach (int id in arenaDetail.characterId)
		{
			GameObject newChar = Instantiate(charPrefab) as GameObject;
			newChar.transform.parent = charGrid;
			newChar.transform.localScale = new Vector3(1,1,1);
			newChar.SetActive(true);
			characterElementScript charScript =  newChar.GetComponent<characterElementScript>();
			// Characters in arenas beyond the player's current one get the "locked" state before
			// setCharacterData is called on them.
			if (arenaId > currentArena) {
				charScript.lockedState = "locked";
			}
			charScript.setCharacterData(id);
			cardUnlockText.SetActive(true);
		}
		// Runs after the loop because updateUi counts the children of charGrid that the loop just
		// added.
		updateUi(arenaDetail);
	}

	/// <summary>
	/// Ignores the event's value and reloads the texture for this card's own arenaId.
	/// </summary>
	private void resetArenaimage(object sender, GenericEventArgs1<int> e)
	{
		setArenaImage();
	}

	private void setArenaImage(){
		ApplyArenaSprite(Util.getArenaTexture(arenaId));
	}

	/// <summary>
	/// Falls back to the "Arena/1" resource when no texture is available. The player's current
	/// arena gets the glow, higher arenas get the greyscale material, and lower or equal arenas
	/// have their material cleared.
	/// </summary>
	private void ApplyArenaSprite (Texture2D tex)
	{
		if (tex == null) {
			tex = Resources.Load ("Arena/1") as Texture2D;
		}
		Sprite sprite = Sprite.Create (tex, new Rect (0, 0, tex.width, tex.height), new Vector2 (0.5f, 0.5f));

		if (sprite != null) {
			arenaImg.sprite = sprite;
			if (arenaId == currentArena) {
				glowImg.SetActive (true);
			}
			if (arenaId > currentArena) {
				Material greyScale = Resources.Load ("UiGreyScale") as Material;
				arenaImg.material = greyScale;
			} else {
				arenaImg.material = null;
			}
		}
	}
}
