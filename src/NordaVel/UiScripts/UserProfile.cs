/*
 * Profile card filled from MainApp's CurrentUser each time it is enabled: name, chip count, level
 * and avatar image. Escape closes it through Update, while the back-button override does nothing,
 * and disabling destroys the GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using NordaVel.Data;
using NordaVel.NetworkInterface;

namespace NordaVel.UiScripts
{
    public class UserProfile : BaseUIPanel
    {
        public GameObject userName;
        public GameObject UserChips;
        public GameObject userLevel;
        public GameObject userImage;
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnCloseButtonClicked();
            }
        }

        void OnEnable()
        {
            CurrentUser CurrentUser = MainApp.m_mainApp.CurrentUser;

            userName.GetComponent<Text>().text = CurrentUser.FriendName;
            UserChips.GetComponent<Text>().text = CurrentUser.CurrentLevelMoney.ToString();
            userLevel.GetComponent<Text>().text = CurrentUser.CurrentLevel.ToString();
            LoadUserProfilePic(CurrentUser.AvatarImage);
        }

        /// <summary>
        /// Decodes the avatar bytes into a texture whose 4x4 size LoadImage replaces, then shows it
        /// as a full-texture sprite pivoted at (1,1), the top-right corner. When userImage is
        /// unassigned, the texture is built but not shown.
        /// </summary>
        public void LoadUserProfilePic(byte[] data)
        {
            Texture2D texture1 = new Texture2D(4, 4, TextureFormat.RGB24, false);
            texture1.LoadImage(data);

            if (userImage == null) return;
            userImage.GetComponent<Image>().sprite = Sprite.Create(texture1, new Rect(0, 0, texture1.width, texture1.height), new Vector2(1.0f, 1.0f));
        }

        void OnDisable()
        {
            Destroy(this.gameObject);
            System.GC.Collect();
            Resources.UnloadUnusedAssets();
        }

        public override void HandleBackButtonPressedEvent()
        {

        }

        public void OnCloseButtonClicked()
        {
            this.gameObject.SetActive(false);
        }
    }
}
