/*
 * Reactivates the assigned close button whenever this component becomes enabled.
 */
using UnityEngine;

public class CloseButtonVisibilityManager : MonoBehaviour {

    public GameObject CloseButton;

	void OnEnable () {
        CloseButton.SetActive(true);
	}
	
}
