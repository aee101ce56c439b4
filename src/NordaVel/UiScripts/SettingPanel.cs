/*
 * Closable panel: back and close both hide it. On disable it removes this component but keeps the
 * GameObject, then forces a garbage collection and unloads unused assets.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NordaVel.UiScripts
{
    public class SettingPanel : BaseUIPanel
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
