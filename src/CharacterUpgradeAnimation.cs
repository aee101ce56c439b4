/*
 * Plays the level-up sequence for one character on a popup panel. setPreData stores the before
 * state (level, bar fill, XP text and sprite). It must run before the panel is enabled, because
 * OnEnable shows that sprite and starts the entry tweens. While enabled, the panel listens to
 * OnCharacterUpdated, and setUpgrData stores the after state. changeCharView then runs two
 * coroutines: one flashes the inner border and moves or reverses the character, the other swaps
 * the texts after 1.5 s and refills the slider. The reverse path ends by deactivating the panel.
 */
using UnityEngine;
using System.Collections;
using NordaVel.NetworkInterface;
using NordaVel.Game;
using UnityEngine.UI;

public class CharacterUpgradeAnimation : MonoBehaviour 
{
	public GameObject character;
	public GameObject bottom;
	public GameObject amrit;
	public GameObject outerBorder;
	public GameObject innerBorder;
	public GameObject charBg;

	public Image charImg;
	public Text levelText;
	public Text XpText;
	public Text amritText;
	public Slider slider;

	public RectTransform startPoint;
	public RectTransform EndPoint;

	private int preLevel;
	private int upgrLevel;
	private float preFillValue;
	private float upgrFillValue;
	private string preXp;
	private string upgrXp;
	private Sprite charSprt;


	void OnEnable()
	{

		if (CharacterUIManager.Instance != null) {
			CharacterUIManager.Instance.OnCharacterUpdated += updatelayOut ;
		}

		charImg.sprite = charSprt;
		resetChilds (false);
		// The character starts at startPoint, and tween group 0 carries it to (0,-200,0).
		character.transform.localPosition = startPoint.localPosition;
		Vector3 frm = new Vector3 (0 ,-200 , 0);
		animateCharacter (0 , character.transform.localPosition , frm );
		
		Vector3 scaleTo = new Vector3 (1 , 1 ,1);
		// Parameters are (delay, from, to), so this scales from 1 up to 1.5 after 0.1 s.
		Vector3 scaleFrm = new Vector3 (1.5f ,1.5f , 1.5f);
		float startDelay = 0.1f;
		scaleCharacter(startDelay , scaleTo , scaleFrm );

	}

	void OnDisable()
	{
		if (CharacterUIManager.Instance != null) {
			CharacterUIManager.Instance.OnCharacterUpdated -= updatelayOut ;
		}

	}

	void Start () {

	}

    private void Update()
    {
        
    }

	public 
	void setPreData(int Id , float fillAmount , string xp)
	{
		CharacterUIManager characterUIManager = CharacterUIManager.Instance as CharacterUIManager;

		preLevel = characterUIManager.GetCharacterLevel (Id);
		preFillValue = fillAmount;
		preXp = xp;

		charSprt = characterUIManager.GetCharacterImage (Id);
	}

	private void updatelayOut(object sender , libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs1<int> e)
	{
		setUpgrData (e.data_);
	}

	public
	void setUpgrData(int charId)
	{
		CharacterUIManager characterUIManager = CharacterUIManager.Instance as CharacterUIManager;
		
		int currentXp = characterUIManager.GetCharacterCurrentXP(charId);
		int targetXp = characterUIManager.GetCharacterTargetXP(charId);
		// Fill fraction: 30 of 60 XP gives 0.5, and the text becomes "30 / 60".
		float fillAmountVal = currentXp * (1f / targetXp);
		
		upgrLevel = characterUIManager.GetCharacterLevel (charId);
		upgrXp = currentXp + " / " + targetXp; 
		upgrFillValue = fillAmountVal;
	}

	public
	void changeCharView()
	{
		StartCoroutine (animateCharborder ());
		StartCoroutine (setUpdatedDataToUi ());

	}

	private
	IEnumerator animateCharborder()
	{
		for(int i = 0;i<innerBorder.transform.childCount;i++)
		{
			Transform child = innerBorder.transform.GetChild (i);
			child.gameObject.SetActive (true);
			child.GetComponent<TweenScale> ().tweenFactor = 0f;
			child.GetComponent<TweenScale> ().PlayForward ();
			// Each inner-border child grows and fades to transparent over 1 s. The 1.5 s wait lets
			// that finish before the frame is shown and the inner border is hidden.
			child.transform.GetComponent<Image> ().CrossFadeAlpha (0, 1.0f, false);
		}
		yield return new WaitForSeconds (1.5f); 
		resetChilds (true);
		// When the first-chest state is false, tween group 1 carries the character to EndPoint.
		// When it is true, group 0 plays back and deactivatePanel closes the panel.
		bool isPlayReverse_ = CharacterUIManager.Instance.getFirstChestOpenState(); 
		if (!isPlayReverse_) {
			animateCharacter (1, character.transform.localPosition, EndPoint.localPosition , false);
		}
		else{
			animateCharacter (0, character.transform.localPosition, EndPoint.localPosition , isPlayReverse_);
		}
		Vector3 scaleTo = new Vector3 (1 , 1 ,1);
		Vector3 scaleFrm = new Vector3 (1.5f ,1.5f , 1.5f);
		float startDelay = 2f;
		// Second scale pass: from 1.5 back to 1 after 2 s, or, on the reverse path, the scale
		// tween played backward.
		scaleCharacter(startDelay , scaleFrm , scaleTo , isPlayReverse_);
	}

	public 
	void deactivateGo(GameObject obj)
	{ 
		obj.transform.localScale = new Vector3 (1 ,1 ,1);
		obj.SetActive (false);
	}

	private
	void resetChilds(bool active)
	{
		bottom.SetActive (active);
		amrit.SetActive (active);
		outerBorder.SetActive (active);
		charBg.SetActive (active);
		// The inner border is shown exactly when the other parts are hidden.
		innerBorder.SetActive (!active);
	}

	private
	void animateCharacter(int tweengrp , Vector3 from , Vector3 to , bool isReverse_ = false)
	{
		// Only tweens whose tweenGroup matches are driven. The reverse branch ignores from and to
		// and starts deactivatePanel once for each matching tween.
		TweenPosition[] tw = character.GetComponents<TweenPosition> ();

		for (int i = 0; i < tw.Length; i++) {
			if(tw[i].tweenGroup == tweengrp)
			{
				if(isReverse_)
				{
					tw [i].tweenFactor = 1.0f;
					tw [i].PlayReverse ();
					deactivatePanel ();
				}else{
					tw [i].from = from;
					tw [i].to = to;
					tw [i].tweenFactor = 0f;
					tw [i].PlayForward ();
				}
			}
		}
	}

	private
	void scaleCharacter(float startDelay , Vector3 from , Vector3 to , bool isReverse_ = false)
	{
		TweenScale tw = character.GetComponent<TweenScale> ();
		if(isReverse_)
		{
			tw.PlayReverse();

		}else{
			tw.from = from;
			tw.to = to;
			tw.delay = startDelay;
			
			tw.tweenFactor = 0f;
			tw.PlayForward ();
		}
	}

	private 
	IEnumerator setUpdatedDataToUi()
	{
		levelText.text = preLevel.ToString ();
		XpText.text = preXp;
		slider.value = preFillValue;

		yield return new WaitForSeconds (1.5f);   
		            
		levelText.text = upgrLevel.ToString ();
		levelText.gameObject.GetComponent<TweenScale> ().tweenFactor = 0.0f;
		levelText.gameObject.GetComponent<TweenScale> ().enabled = true;
		XpText.text = upgrXp;

		float fromVal = 0;
		slider.value = fromVal;
		// Steps up by 0.05 after each 0.005 s wait, starting from 0, and stops at the first value
		// not below the target. A target of 0.5 takes 10 steps; a target of 0.52 ends at 0.55.
		while (fromVal < upgrFillValue){
			yield return new WaitForSeconds (0.005f);
			fromVal += 0.05f;
			slider.value = fromVal;
		}
	}

	public 
	void OnTweenPositionFinished()
	{
		TweenPosition positionTween = character.GetComponent<TweenPosition> ();

		// Acts only on the reverse path once the first TweenPosition is below 0.75. It then asks
		// the detail popup to show its character view again.
		if (CharacterUIManager.Instance.getFirstChestOpenState () && positionTween.tweenFactor < 0.75f) {
            SubScreenPopUps.Instance.characterDetailUiScript.activateCharImg (true);
		}
	}

	public
	void deactivatePanel()
	{
		StartCoroutine (animateOuterBorder());
	}

	private
	IEnumerator animateOuterBorder()
	{
		// Uses only the first child of outerBorder. The 1.01 s wait outlasts its 1 s fade before
		// the panel is switched off.
		Transform child = outerBorder.transform.GetChild (0);
		child.gameObject.SetActive (true);
		child.GetComponent<TweenScale> ().tweenFactor = 0f;
		child.GetComponent<TweenScale> ().PlayForward ();
		child.transform.GetComponent<Image> ().CrossFadeAlpha (0, 1.0f, false);
		yield return new WaitForSeconds (1.01f); 
		this.gameObject.SetActive (false);
	}
}
