/*
 * Builds a vertical list of arena rows from the arena details held by MainApp and scrolls the list
 * so the current user's arena is in view. Start resets the data and row lists, then runs a
 * coroutine that adds one row per fixed update and centers the current arena when done. OnEnable
 * snaps the panel back to its origin and, once Start has run, centers the arena again using the
 * rows already built. OnDisable unsubscribes from the arena-detail event and deactivates the
 * panel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using NordaVel.Structs;
using libjingleCSharp.Source.talk_base;
using NordaVel.Helpers;
using NordaVel.Data;
using NordaVel.NetworkInterface;

public class ArenaPanelScript : MonoBehaviour {
	
	public GameObject scrollPanel;
	public GameObject arenaElement;
    public List<GetArenaDetailStruct> arenaData;
    /// <summary>
    /// Components of the spawned rows, in the same order as arenaData.
    /// </summary>
    private List<ArenaElement> ArenaElementList;
	private WaitForFixedUpdate waitFixedUpdate;
    /// <summary>
    /// Set at the end of Start's setup. On first activation OnEnable runs before Start, while no
    /// rows exist yet, so centering is skipped until this is true.
    /// </summary>
    public bool isStartCalled { get; private set; }
	
	void OnEnable(){
		scrollPanel.transform.localPosition = new Vector3 (0f, 0f, 0f);
        setCurrentArenainCenter();
    }
	// Use this for initialization
	void Start () {
		waitFixedUpdate = new WaitForFixedUpdate();
        MainApp.m_mainApp.OnGetArenaSuccess += OnGetArenaDetailSuccess;

        if (arenaData == null) {
            arenaData = new List<GetArenaDetailStruct>(); 
		} else {
		    arenaData.Clear();
        }
        if(ArenaElementList == null) {
            ArenaElementList = new List<ArenaElement>();
        } else {
            ArenaElementList.Clear();
        }
        isStartCalled = true;
        StartCoroutine (setArenaPanel ());
	
	}
    

    IEnumerator setArenaPanel(){
		
		foreach(GetArenaDetailStruct temp in MainApp.m_mainApp.getArenaDetail()){
			arenaData.Add (temp);
		}
		float posY = 0f;
		// Rows stack downward with a 65-unit gap. With rows 100 high they sit at y 0, -165 and
		// -330, and the panel's height grows to 165, 330 and 495 as each row is added.
		for (int i = 0; i < arenaData.Count; i++) {
			
			GameObject Temp = Instantiate (arenaElement) as GameObject;
		    Temp.transform.parent = scrollPanel.transform;
		    ArenaElement arenaelem = Temp.GetComponent<ArenaElement>();
            ArenaElementList.Add(arenaelem);
            RectTransform rectTrans = Temp.GetComponent<RectTransform> ();
			rectTrans.localScale = new Vector3 (1f, 1f, 1f);
			
			rectTrans.offsetMax = new Vector2 (0f, rectTrans.offsetMax.y);
			rectTrans.offsetMin = new Vector2 (0f, rectTrans.offsetMin.y);
			rectTrans.sizeDelta = new Vector2 (scrollPanel.GetComponent<RectTransform> ().rect.width, rectTrans.rect.height);
		
				
			Temp.SetActive (true);
			arenaelem.updateArena (arenaData [i]);	
			
			int gap_Y = 65;
		
			rectTrans.anchoredPosition = new Vector2 (rectTrans.anchoredPosition.x, posY);
	
			posY -= (rectTrans.rect.height + gap_Y);
			
			scrollPanel.GetComponent<RectTransform>().sizeDelta = new Vector2 (scrollPanel.GetComponent<RectTransform> ().sizeDelta.x, Mathf.Abs (posY));
			
			// Yielding spreads creation over fixed steps, so the panel grows by one row per step.
			yield return waitFixedUpdate;
		
		}
        setCurrentArenainCenter();


    }
    private void setCurrentArenainCenter()
    {
        if (isStartCalled)
        {
            CurrentUser cuUser = MainApp.m_mainApp.CurrentUser;
            // ArenaName must parse as an integer. Arena 1 maps to child 0, so the arena number
            // picks the row by its position among the panel's children.
            int arenaNo = Convert.ToInt32(cuUser.ArenaName);

            float pos_y = scrollPanel.transform.GetChild(arenaNo -1).GetComponent<RectTransform>().anchoredPosition.y;
            // Negating the row's y moves the panel up by that amount. A row at -330 gives 330,
            // which brings that row to where the first row starts.
            pos_y = -pos_y;
            setScrollTween(pos_y);
        }

    }
    void setScrollTween(float pos_y)
    {
        // With a TweenPosition on the panel the move is animated from the current position.
        // Without one the panel jumps straight there.
        TweenPosition tweenPos = scrollPanel.GetComponent<TweenPosition>();
        if(tweenPos != null)
        {
            tweenPos.from = scrollPanel.transform.localPosition;
            tweenPos.to = new Vector3(scrollPanel.transform.localPosition.x , pos_y, scrollPanel.transform.localPosition.z);
            // Rewinding to factor 0 before playing makes each call start from the new from value
            // rather than continue an earlier tween.
            tweenPos.tweenFactor = 0;
            tweenPos.ResetToBeginning();
            tweenPos.PlayForward();
            tweenPos.enabled = true;
        }
        else
        {
            scrollPanel.transform.localPosition = new Vector3(scrollPanel.transform.localPosition.x, pos_y, scrollPanel.transform.localPosition.z);
        }
    }
    void OnDisable(){
         MainApp.m_mainApp.OnGetArenaSuccess -= OnGetArenaDetailSuccess;
        OnCrossButtonClicked ();
	}
	public void OnCrossButtonClicked(){
		this.gameObject.SetActive (false);
	}

    private void OnGetArenaDetailSuccess(object sender, TalkEventArgs.GenericEventArgs1<List<GetArenaDetailStruct>> e)
    {
        List<GetArenaDetailStruct> arenaPkg = e.data_;

        foreach (GetArenaDetailStruct packages in arenaPkg)
        {
            
        }
    }
}
