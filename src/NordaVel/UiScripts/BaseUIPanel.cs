using UnityEngine;

namespace NordaVel.UiScripts
{
    public abstract class BaseUIPanel : MonoBehaviour
    {
        private EPanelType m_panelType;
        // Use this for initialization
        private void Start()
        {
        }
        // Update is called once per frame
        private void Update()
        {
            // On Android the back key reaches Unity as KeyCode.Escape, so both keys go through the
            // same handler.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                HandleBackButtonPressedEvent();
            }
        }
        public abstract void HandleBackButtonPressedEvent();
    }
}
