/*
 * Guest sign-in panel where the player types a name and picks a profile picture from preset
 * avatars, a camera shot or a device photo, then logs in as a guest. Every picture source ends up
 * in one PNG, player_avatar.png in persistent data. loadProfilePicture reads that file back for
 * display, and OnSubmit passes its path to the guest login call. The camera and gallery callbacks
 * write the file and queue a LOAD_PROFILE event under a lock, and Update dequeues one event per
 * frame and reloads the picture. The name is kept in PlayerPrefs, and disabling the panel destroys
 * its GameObject.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace NordaVel.UiScripts
{
    public class GuestLogin : BaseUIPanel
    {
        private WebCamTexture _webcamTexture;
        /// <summary>
        /// Sprite waiting to be written by saveImage. It is set from a preset avatar, the currently
        /// shown profile image or a picked photo, and it must be assigned before saveImage runs.
        /// </summary>
        private Sprite _scale_tex;
        private MelvizoImagePicker _ImagePicker = new MelvizoImagePicker();
        /// <summary>
        /// Avatar tile whose SelectedStroke child is currently lit. It is null when no tile is
        /// highlighted, including after a picked photo replaces the preset choice.
        /// </summary>
        private GameObject _previouslySelctedAvatar;
        /// <summary>
        /// Starting size for the texture of a picked image; LoadImageIntoTexture replaces it with
        /// the image's own dimensions.
        /// </summary>
        private int _WEBCAM_WIDTH = 96;
        private int _WEBCAM_HEIGHT = 96;

        public GameObject[] avatars;
        public GameObject profileSelectedAvatar;
        public GameObject nameLabel;
        public GameObject cancelButton;
        public GameObject webCamlayer;
        private Image leftDottedLine;
        private Image rightDottedLine;
        private string persistentDataPath;
        
        /// <summary>
        /// Used as the PlayerPrefs key, not as a default name: the saved name lives under the key
        /// "Player Name".
        /// </summary>
        private string PlayerName = "Player Name";
        
        private InputField uiInput;
        private GameObject uiLable;
        /// <summary>
        /// Hand-off between the picker callbacks and Update; every access locks on the queue object
        /// itself.
        /// </summary>
        Queue<ProcessEvent> eventQueue_ ;
         AnimationCurve temp;

        /// <summary>
        /// Prefills the label and the input from the saved name when the key exists, then shows any
        /// avatar PNG already on disk. InputField and Status are found by object name, so both must
        /// exist in the scene when the panel starts.
        /// </summary>
        void Start()
        {
            eventQueue_ = new Queue<ProcessEvent>();
            persistentDataPath = Application.persistentDataPath;
            this.gameObject.name = "GuestLoginPanel";
            uiInput = GameObject.Find("InputField").GetComponent<InputField>();
            uiLable = GameObject.Find("Status");
            if (PlayerPrefs.HasKey(PlayerName))
            {
                nameLabel.GetComponent<Text>().text = PlayerPrefs.GetString(PlayerName);
                uiInput.text = PlayerPrefs.GetString(PlayerName);
            }   

            loadProfilePicture();
        }

        /// <summary>
        /// Disabling ends the panel's life because the whole GameObject is destroyed, so reopening
        /// it needs a new instance, such as the one LoginPanel creates from the prefab.
        /// </summary>
        void OnDisable()
        {
            Destroy(this.gameObject);
            GC.Collect();
            Resources.UnloadUnusedAssets();
        }

        // Update is called once per frame
        void Update()
        {
            // Takes at most one event per frame and holds the lock only for the dequeue.
            // LOAD_PROFILE reloads the image from disk and clears the preset highlight, because
            // the new file came from a camera or gallery callback.
            ProcessEvent Ev = null;
            lock (eventQueue_)
            {
                if (eventQueue_.Count > 0)
                {
                    Ev = eventQueue_.Dequeue();
                }
            }
            if (Ev == null)
            {
                return;
            }
            Event_Type type = Ev.Type;
            object value = Ev.Value;

            switch (type)
            {
                case Event_Type.LOAD_PROFILE:
                    loadProfilePicture();
                    resetPreviousAvatar();

                    break;
				default:
					break;
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnCloseButtonClicked();
            }
        }

        public override void HandleBackButtonPressedEvent()
        {

        }

        public void OnCloseButtonClicked()
        {
            this.gameObject.SetActive(false);
            MainApplication.mApp.showLoginPanel();
        }

        /// <summary>
        /// Queues work for Update. The camera and gallery callbacks use it instead of touching UI
        /// objects directly, since Unity objects may only be used from the main thread.
        /// </summary>
        private void RunOnMainThread(Event_Type type, object value)
        {
            ProcessEvent eV = new ProcessEvent(type, value);
            lock (eventQueue_)
            {
                eventQueue_.Enqueue(eV);
            }
        }

        /// <summary>
        /// Rebuilds the profile sprite from player_avatar.png on every call; with no file it leaves
        /// the current image as it is. The 4x4 texture is a placeholder that LoadImage resizes to
        /// the PNG's size, and the sprite covers the whole texture with a centered pivot.
        /// </summary>
        void loadProfilePicture()
        {          
            string path = Application.persistentDataPath + "/player_avatar.png";
            if (System.IO.File.Exists(path))
            {
                byte[] bytes = System.IO.File.ReadAllBytes(path);

                Texture2D texture1 = new Texture2D(4, 4, TextureFormat.RGB24, false);
                texture1.LoadImage(bytes);

                Rect rec = new Rect(0, 0, (float)texture1.width, (float)texture1.height);
                Vector2 pivot = new Vector2(.5f, .5f);
                
                Sprite s = Sprite.Create(texture1, rec, pivot);
                
                if (profileSelectedAvatar == null) return;
                
                // When overrideSprite is set, Image draws it instead of sprite, so both are
                // assigned to make the new picture show.
                profileSelectedAvatar.GetComponent<Image>().sprite = s;
                profileSelectedAvatar.GetComponent<Image>().overrideSprite = s;
            }
        }

        /// <summary>
        /// Saves the name on keyboard submit. A blank or whitespace-only name clears the label and
        /// the input, shows an error and stores an empty string, so the next Start finds the key
        /// and prefills an empty name.
        /// </summary>
        public void OnKeyBoardSubmit()
        {
            string name = uiInput.text;
            
            if (name.Trim().Equals(string.Empty))
            {
                nameLabel.GetComponent<Text>().text = string.Empty;
                uiLable.GetComponent<Text>().text = "name cant be empty";
                uiInput.text = string.Empty;
                PlayerPrefs.SetString(PlayerName, string.Empty);
                
            }
            else
            {
                PlayerPrefs.SetString(PlayerName, name);
                uiLable.GetComponent<Text>().text = string.Empty;
                nameLabel.GetComponent<Text>().text = name;
            }
        }

        /// <summary>
        /// Final submit. A blank name only shows an error and keeps whatever name was stored
        /// before. Otherwise it saves the name, starts the guest login with the name and the avatar
        /// path, and shows a loading panel. It then deactivates this panel, which OnDisable turns
        /// into its destruction.
        /// </summary>
        public void OnSubmit()
        {
            if (uiInput != null)
            {
                string name = uiInput.text;
                if (name.Trim().Equals(string.Empty))
                {
                    nameLabel.GetComponent<Text>().text = string.Empty;
                    uiLable.GetComponent<Text>().text = "Name can't be Empty";
                }
                else if (name != null)
                {
                    PlayerPrefs.SetString(PlayerName, name);
                    uiLable.GetComponent<Text>().text = uiInput.text;
                    // If no picture was ever chosen, the avatar currently on screen is written out
                    // first, so the login call gets a file at this path.
                    string path = Application.persistentDataPath + "/player_avatar.png";
                    if (!System.IO.File.Exists(path))
                    {
                        _scale_tex = profileSelectedAvatar.transform.GetComponent<Image>().sprite;
                        saveImage();
                    }
                    NordaVel.NetworkInterface.MainApp.m_mainApp.doLoginAsGuest(uiInput.text, path);
                    MainApplication mapp = GameObject.FindGameObjectWithTag(NordaVel.Utils.Const.TAG_GAME_CONTROLLER).transform.GetComponent<MainApplication>();
                    mapp.showLoadingPanel("Loading Guest");
                    this.gameObject.SetActive(false);
                }
            }
        }

        void resetPreviousAvatar()
        {
			if (_previouslySelctedAvatar != null) {
				_previouslySelctedAvatar.transform.Find ("SelectedStroke").gameObject.SetActive (false);
			}
        }

        /// <summary>
        /// Picking the same tile again does nothing. Otherwise the highlight moves to the new tile,
        /// whose PicMaskImage/Pic sprite is saved as the avatar PNG. The profile image is then
        /// reloaded from that file, so what is displayed is exactly what was written to disk.
        /// </summary>
        public void OnAvatarSelected(GameObject go)
        {
            if (go == _previouslySelctedAvatar) return;
            resetPreviousAvatar();

            go.transform.Find("SelectedStroke").gameObject.SetActive(true);

            _scale_tex = go.transform.Find("PicMaskImage").Find("Pic").GetComponent<Image>().sprite;
            saveImage();
            _previouslySelctedAvatar = go;

            loadProfilePicture();
        }

        /// <summary>
        /// Two-step swap of the profile image. First it shrinks from its current target scale to
        /// zero in 0.12 s on an ease-in-out curve. It then takes go's sprite and grows back to that
        /// scale in 0.35 s using the tween's own curve.
        /// </summary>
        IEnumerator startAvatarTweenEffect(GameObject go)
        {
            TweenScale ts = profileSelectedAvatar.GetComponent<TweenScale>();
            ts.from = ts.to;
            ts.to = Vector3.zero;
            ts.duration = 0.12f;
            // Keeps the tween's curve across the yield so the second step can put it back.
            temp = ts.animationCurve;
            ts.animationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
            ts.enabled = true;
            ts.ResetToBeginning();
            ts.delay = 0;
            yield return new WaitForSeconds(ts.duration);

            ts.duration = 0.35f;
            ts.animationCurve = temp;
            profileSelectedAvatar.GetComponent<Image>().sprite = go.GetComponent<Image>().sprite;
            ts.to = ts.from;
            ts.from = Vector3.zero;
            ts.enabled = true;
            ts.ResetToBeginning();
        }

        public void OpenCamera()
        {
            _ImagePicker.DeleteImagePicker();
            _ImagePicker.CreateImagePicker("GuestLoginPanel");
            _ImagePicker.SetMediaType(MelvizoImagePicker.ImagePickerMediaType.MediaTypeImage);
            _ImagePicker.SetPickerType(MelvizoImagePicker.ImagePickerType.ImagePickerTypeCameraFront);
            _ImagePicker.ShowImagePicker(Application.persistentDataPath, string.Empty);
        }

        public void OnCameraCaptureCompleted(object sender)
        {
            OnCameraCaptureCompleted(sender, null);
        }

        /// <summary>
        /// Stores the raw captured bytes as the avatar PNG, then leaves the UI refresh to Update
        /// through the queue.
        /// </summary>
        public void OnCameraCaptureCompleted(object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs<byte[]> imageStream)
        {
            FileHelper.WriteAllBytes(persistentDataPath + "/player_avatar.png", imageStream.data_);
            RunOnMainThread(Event_Type.LOAD_PROFILE, null);
        }

        public void OnCameraCaptureError(object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs<string> error)
        {
            
        }

        public void takePicture()
        {

            StartCoroutine(ImagePickerDidFinishPicking("WebCam"));
        }

        public IEnumerator ImagePickerDidFinishPicking(string msg)
        {
            if (msg.Contains("Cancelled"))
            {
                yield return null;
            }
            else
            {
                string path = _ImagePicker.GetImagePath();

                WWW www = new WWW("file://" + path);
                yield return www;
                if (www.error != null)
                {
                }
                Texture2D tex = new Texture2D(_WEBCAM_WIDTH, _WEBCAM_HEIGHT, TextureFormat.RGB24, true);
                www.LoadImageIntoTexture(tex);
                www.Dispose();
                www = null;
                _scale_tex = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(.5f, .5f));

                Resources.UnloadUnusedAssets();

                profileSelectedAvatar.GetComponent<Image>().sprite = _scale_tex;
                profileSelectedAvatar.GetComponent<Image>().overrideSprite = _scale_tex;
                resetPreviousAvatar();
                // Cleared so that picking a preset tile that was lit before is not swallowed by
                // OnAvatarSelected's early return.
                _previouslySelctedAvatar = null;
                saveImage();
            }
        }

        /// <summary>
        /// Encodes the sprite's whole backing texture to PNG and overwrites the avatar file;
        /// _scale_tex must be set first.
        /// </summary>
        private void saveImage() {
            byte[] bytes = _scale_tex.texture.EncodeToPNG();
            FileHelper.WriteAllBytes(Application.persistentDataPath + "/player_avatar.png", bytes);
        }

        public void OpenGallery()
        {
            _ImagePicker.DeleteImagePicker();
            _ImagePicker.CreateImagePicker("GuestLoginPanel");
            _ImagePicker.SetMediaType(MelvizoImagePicker.ImagePickerMediaType.MediaTypeImage);
            _ImagePicker.SetPickerType(MelvizoImagePicker.ImagePickerType.ImagePickerTypeCameraRoll);
            _ImagePicker.ShowImagePicker(Application.persistentDataPath,string.Empty);
        }

        /// <summary>
        /// Same as the camera path: the bytes go to the avatar file and LOAD_PROFILE is queued.
        /// </summary>
        public void OnChoosePhotoCompleted(object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs<byte[]> imageStream)
        {
            FileHelper.WriteAllBytes(persistentDataPath + "/player_avatar.png", imageStream.data_);
            RunOnMainThread(Event_Type.LOAD_PROFILE, null);
        }

        public void OnChoosePhotoError(object sender, libjingleCSharp.Source.talk_base.TalkEventArgs.GenericEventArgs<string> error)
        {
            
        }

        public void InputIconTweenFinished()
        {
            nameLabel.SetActive(true);
        }

        void SetColor()
        {
            int count = 9;
            for (int i = 0; i < count; i++)
            {
                avatars[i].GetComponent<Image>().material.SetFloat("_EffectAmount", 1);
            }
        }

        /// <summary>
        /// Reveal sequence that shows avatars in pairs from the ends inward, 0 and 9 first and 4
        /// and 5 last, 0.2 s apart, so avatars needs at least ten entries. At each pair the dotted
        /// lines jump to the next quarter of fill, while fillDottedLine raises them in between. The
        /// cancel button appears last, and the fill loop is stopped.
        /// </summary>
        IEnumerator OnTweenFinished()
        {
            SetColor();
            yield return new WaitForSeconds(0.2f);
            StartCoroutine("fillDottedLine");
            avatars[0].SetActive(true);
            avatars[9].SetActive(true);
            yield return new WaitForSeconds(0.2f);
            leftDottedLine.fillAmount = 0.25f;
            rightDottedLine.fillAmount = 0.25f;      
            avatars[1].SetActive(true);
            avatars[8].SetActive(true);
            yield return new WaitForSeconds(0.2f); 
            leftDottedLine.fillAmount = 0.5f;
            rightDottedLine.fillAmount = 0.5f;    
            avatars[2].SetActive(true);
            avatars[7].SetActive(true);
            yield return new WaitForSeconds(0.2f);  
            leftDottedLine.fillAmount = 0.75f;
            rightDottedLine.fillAmount = 0.75f;   
            avatars[3].SetActive(true);
            avatars[6].SetActive(true);
            yield return new WaitForSeconds(0.2f);
            leftDottedLine.fillAmount = 1f;
            rightDottedLine.fillAmount = 1;   
            avatars[4].SetActive(true);
            avatars[5].SetActive(true);
            yield return new WaitForSeconds(0.2f);
            cancelButton.SetActive(true);
            StopCoroutine("fillDottedLine");
        }

        /// <summary>
        /// Adds deltaTime/0.8 to each line per pass, so at a steady frame rate the fill rises by 1
        /// over about 0.8 s. It then starts a new copy of itself by name, which is what lets
        /// StopCoroutine("fillDottedLine") end the loop.
        /// </summary>
        IEnumerator fillDottedLine()
        {
            leftDottedLine.fillAmount += Time.deltaTime / 0.8f;
            rightDottedLine.fillAmount += Time.deltaTime / 0.8f;
            yield return new WaitForSeconds(Time.deltaTime);
            StartCoroutine("fillDottedLine");
        }


    }
}
