/*
 * Entry login screen. The Facebook button hands off to the FacebookHandler singleton, and the back
 * button quits the application. The guest button stores the device id as the guest id and
 * instantiates the GuestLoginPanel prefab from Resources under this panel's parent, at zero
 * position and unit scale. It then hides this panel, which OnDisable turns into destroying it.
 */
using UnityEngine;
using UnityEngine.UI;

using NordaVel.NetworkInterface;
using NordaVel.Helpers;
using Analytics;
using Facebook.Unity;
namespace NordaVel.UiScripts
{
    public class LoginPanel : BaseUIPanel
    {       

        void Start()
        {
        }

        void OnDisable()
        {
            Destroy(this.gameObject);
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
        }

        public override void HandleBackButtonPressedEvent()
        {
            Application.Quit ();
        }

        public void OnFacebookButtonClicked()
        {
            MonoSingleton<FacebookHandler>.Instance.DoLogin();
        }

        public void OnGuestButtonClicked(){
            AppSettings.Instance.GuestId = DeviceHelper.GetDeviceId();
            GameObject prefab = Resources.Load("GuestLoginPanel") as GameObject;
            GameObject d = Instantiate(prefab) as GameObject;
            d.transform.SetParent(transform.parent);
            d.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
            d.GetComponent<RectTransform>().sizeDelta = new Vector2(1, 1);
            d.transform.localScale = new Vector3(1, 1, 1);
            OnCloseButtonClicked();
        }

        public void OnCloseButtonClicked()
        {
            this.gameObject.SetActive(false);
        }

    }
}
