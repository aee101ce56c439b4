/*
 * Shows the current user's saved battle results as a list of report rows. The user-specific save
 * file is loaded each time the panel is enabled, and the rows are destroyed when it is disabled,
 * so every opening rebuilds the list from the file. When the file holds no results, a placeholder
 * message is shown instead.
 */
using UnityEngine;
using NordaVel.Structs;
using libjingleCSharp.Source.talk_base;
using NordaVel.Helpers;
using NordaVel.Data;
using NordaVel.NetworkInterface;
public class BattleReportScript : MonoBehaviour {
	
	public GameObject scrollPanel;
	public GameObject battleReportElement;

    public GameObject noBattleMsg;


    void OnEnable() {
        string filename = "savedResultsData_" + MainApp.m_mainApp.CurrentUser.FriendId +".gd";
        SaveLoadUpdateData.Load(filename);
        if (SaveLoadUpdateData.savedResultData.Count > 0)
        {
            noBattleMsg.SetActive(false);
            createBattleReportPanel();
        }
        else
        {
            noBattleMsg.SetActive(true);
        }

    }


    void createBattleReportPanel()
    {

        int listCount = SaveLoadUpdateData.savedResultData.Count;

        // Each slot is the template's height plus 10 units of spacing, and the panel is sized to
        // fit every slot exactly.
        float elementHeight = battleReportElement.GetComponent<RectTransform>().sizeDelta.y + 10;

        RectTransform scrollPanelTransform = scrollPanel.GetComponent<RectTransform>();
        scrollPanelTransform.sizeDelta = new Vector2(scrollPanelTransform.sizeDelta.x, listCount * elementHeight);

        scrollPanel.transform.localPosition = new Vector3(scrollPanel.transform.localPosition.x, 0, 0);

        // Slot i sits i slots below the top slot and shows result listCount-(i+1), so the last
        // stored result is on top. With three results and slots 110 high, the panel is 330 high:
        // slot 0 (result 2) sits at y 110, slot 1 at 0 and slot 2 (result 0) at -110.
        for (int i = listCount - 1; i >= 0; i--)
        {

            GameObject Temp = Instantiate(battleReportElement) as GameObject;
            Temp.transform.parent = scrollPanel.transform;
            RectTransform rectTrans = Temp.GetComponent<RectTransform>();

            BattleReportContent report = rectTrans.GetComponent<BattleReportContent>();
            report.setData(SaveLoadUpdateData.savedResultData[listCount - (i + 1)]);
            rectTrans.localScale = new Vector3(1f, 1f, 1f);
            rectTrans.anchoredPosition = new Vector2(0, (scrollPanelTransform.rect.height / 2 - elementHeight / 2) - (i * elementHeight));
            

            rectTrans.offsetMax = new Vector2(0, rectTrans.offsetMax.y);
            rectTrans.offsetMin = new Vector2(0, rectTrans.offsetMin.y);
            // Rows are 15 units narrower than the panel.
            rectTrans.sizeDelta = new Vector2(scrollPanelTransform.rect.width - 15, rectTrans.rect.height);

            Temp.SetActive(true);



        }
    }

    void OnDisable(){
		foreach (Transform child in scrollPanel.transform) {
			Destroy(child.gameObject);
		}
		OnCrossButtonClicked ();
	}
	public void OnCrossButtonClicked(){
		SubScreenPopUps.Instance.OnCrossClicked();
		
	}
}
