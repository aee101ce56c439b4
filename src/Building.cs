/*
 * A clickable lane building: releasing the mouse on it asks GameManager to place the player's unit
 * with this building's Id, position, facing and the current interval time. The selection marker
 * object is shown or hidden through laneSelected and laneDeSelected.
 */
using UnityEngine;

public class Building : MonoBehaviour {
    public DirectionEnum directionEnum;

    public bool isStartCalled {
        get; private set;
    }

    public int Id;
    public GameObject selectedObj;
    public Vector3 m_position;

    public string m_tag;

	// Use this for initialization
	void Start () {
        isStartCalled = true;
        // Position scaled by 1000 and truncated to integers, for example x 1.2345 becomes 1234.
        m_position = new Vector3((int)(transform.position.x * 1000), (int)(transform.position.y * 1000), (int)(transform.position.z * 1000));
	}

    public void OnMouseUp() {
        GameManager.Instance.OnMyPlayerPlaced(Id, transform.position, directionEnum, GameManager.Instance.getTimeAccordingToInterval());
    }

    public void laneSelected() {
        selectedObj.SetActive(true);
    }

    public void laneDeSelected() {
        selectedObj.SetActive(false);
    }


}
