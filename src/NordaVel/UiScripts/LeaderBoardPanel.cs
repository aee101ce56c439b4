/*
 * Closable panel whose back button closes it and whose OnButtonClicked handler is empty. On
 * disable it destroys this component rather than its GameObject, then forces a collection and
 * unloads unused assets.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NordaVel.UiScripts
{
    public class LeaderBoardPanel : BaseUIPanel
    {


        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnDisable()
        {
            Destroy(this);
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
        }

        public override void HandleBackButtonPressedEvent()
        {
            OnCloseButtonClicked();
        }

        public void OnCloseButtonClicked()
        {
            this.gameObject.SetActive(false);
        }

        public void OnButtonClicked()
        {

        }
    }
}
