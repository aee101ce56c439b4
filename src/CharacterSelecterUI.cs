/*
 * Lets the player drag a tinted character sprite onto a lane building. While dragging, a copy
 * follows the pointer and the Building under it is highlighted. On release the drop goes to that
 * building, or an error is shown when no building is hit. The drop raycast matches the one in
 * AddCharacterItemUI.
 */
using UnityEngine;
using UnityEngine.UI;
using Analytics;
using NordaVel.Game;
using NordaVel.Helpers;
using NordaVel.NetworkInterface;
using NordaVel.ThirdPartyHandler;

public class CharacterSelecterUI : MonoBehaviour {
	public Sprite charSprite;
	bool isStartCalled;

	public Image dummySprite, charImage;

	public Camera uiCamera;

	// Use this for initialization
	void Start () {
		isStartCalled = true;
	}

	/// <summary>
	/// Applies the same tint and sprite to both the drag copy and the resting image, setting sprite
	/// and overrideSprite together.
	/// </summary>
	public void setInfo(Sprite charSprite_, Color col_){	
		dummySprite.color = col_;
		charImage.color = col_;
		charSprite = charSprite_;
		dummySprite.sprite = charSprite;
		dummySprite.overrideSprite = charSprite;
		charImage.sprite = charSprite;
		charImage.overrideSprite = charSprite;
	}
		

	/// <summary>
	/// Hides the copy first, then resolves the drop. Every building is deselected afterwards,
	/// whatever was hit.
	/// </summary>
	public void OnEndDrag(){
		dummySprite.gameObject.SetActive (false);
		RaycastHit hit = new RaycastHit ();
		// Sends a ray from the camera through the 'mouse point'
		Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
		if (Physics.Raycast (ray, out hit)) {

			if (hit.collider.gameObject.CompareTag("building")) {
				Building buildingObj = hit.collider.gameObject.GetComponent<Building> ();
				if (buildingObj != null) {
					buildingObj.OnMouseUp ();
				}
			}
			else{
				Analytics.MonoSingleton<AnalyticsLogWriter>.Instance.LogLaneNotTouched ();
				GamePlayUI.Instance.activeCharacterLaunchErrorMsg("No lane selected",Input.mousePosition);
			}
		}
		else{
			Analytics.MonoSingleton<AnalyticsLogWriter>.Instance.LogLaneNotTouched ();
			GamePlayUI.Instance.activeCharacterLaunchErrorMsg("No lane selected",Input.mousePosition);
		}

		GameManager.Instance.deSelectBuildingObj();
	}

	public void OnDrag(){
		dummySprite.gameObject.SetActive (true);
		dummySprite.transform.position = uiCamera.ScreenToWorldPoint (new Vector3 (Input.mousePosition.x, Input.mousePosition.y, uiCamera.nearClipPlane));
		// The building is found before everything is deselected, and then only it is
		// re-highlighted. This way just the building currently under the pointer stays selected
		// from frame to frame.
		Building scriptObj = getBuildingTouched();
		GameManager.Instance.deSelectBuildingObj();
		if (scriptObj != null) {
			scriptObj.laneSelected ();
		}
	}

	/// <summary>
	/// Returns null when nothing is hit, when the collider is not tagged building, or when it has
	/// no Building component.
	/// </summary>
	private Building getBuildingTouched(){
		RaycastHit hit = new RaycastHit ();
		// Sends a ray from the camera through the 'mouse point'
		Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
		if (Physics.Raycast (ray, out hit)) {

			if (hit.collider.gameObject.CompareTag("building")) {
				Building buildingObj = hit.collider.gameObject.GetComponent<Building> ();
				if (buildingObj != null) {
					return buildingObj;
				}
			}
		}

		return null;
	}




}
