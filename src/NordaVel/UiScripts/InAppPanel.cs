/*
 * Closable panel: back and close both hide it. On disable it destroys only this component and
 * leaves the GameObject in place, then forces a garbage collection and unloads unused assets.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NordaVel.UiScripts
{
    public class InAppPanel : BaseUIPanel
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

    }
}
