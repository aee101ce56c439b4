/*
 * Wraps an Android Java image-picker object reached through Unity's AndroidJavaObject bridge.
 * CreateImagePicker builds that object, hands it the current Unity activity and, optionally, a
 * listener name, then sets _hasObj. CanUseCamera, SetListener and ShowImagePicker build the object
 * on demand. GetImagePath, SetPickerType and SetMediaType instead return null or do nothing until
 * it exists.
 */
using System;
using UnityEngine;
using NordaVel.Helpers;
using NordaVel.Data;

namespace NordaVel.UiScripts
{
    public class MelvizoImagePicker
    {
        // public
        public enum ImagePickerType
        {
            /// <summary>
            /// The int cast sends each member's position (0 to 3), so reordering these changes what
            /// the Java side receives.
            /// </summary>
            ImagePickerTypeCameraRoll,
            ImagePickerTypePhotoLibrary,
            ImagePickerTypeCameraFront,
            ImagePickerTypeCameraBack
        } ;
        public enum ImagePickerMediaType
        {
            MediaTypeImage,
            MediaTypeVideo
        } ;
       
        /// <summary>
        /// This is true exactly while _captureObject holds a created picker, and each method checks
        /// it before calling through.
        /// </summary>
        bool _hasObj;
        UnityEngine.AndroidJavaObject _captureObject;

        public MelvizoImagePicker()
        {

        }
     
        public bool CanUseCamera()
        {
            if (!_hasObj)
            {
                CreateImagePicker(string.Empty);
            }

            return _captureObject.Call<bool>("CanUseCamera");
        }

        public void CreateImagePicker(string listener)
        {
            // Recreating discards any earlier picker, so the listener, picker type and media type
            // must be set again afterwards.
            if (_hasObj)
            {
                DeleteImagePicker();
            }

            _captureObject = new AndroidJavaObject("com.melvizo.nordavellive.MelvizoImagePicker");

            AndroidJavaClass _unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            // The running activity is read from UnityPlayer's static field and passed to
            // setActivity before any other call on the new object.
            AndroidJavaObject _currentActivity = _unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            _captureObject.Call("setActivity", _currentActivity);
            
            // A null or empty listener skips setListener, which is how the on-demand creations
            // elsewhere avoid registering one.
            if(listener != null && !listener.Equals(string.Empty))
            {
                _captureObject.Call("setListener", listener);
            }

            _hasObj = true;
        }
        //----------------------------------//

        public void DeleteImagePicker()
        {
            if (!_hasObj)
            {
                return;
            }

            // This only drops the managed reference and clears the flag.
            _captureObject = null;
            _hasObj = false;
        }

        //----------------------------------//

        public void SetListener(string listener)
        {
            if (!_hasObj)
            {
                CreateImagePicker(string.Empty);
            }

            _captureObject.Call("setListener", listener);
        }


        public void ShowImagePicker(string user_data_path, string image_folder_name)
        {
            if (!_hasObj)
            {
                CreateImagePicker(string.Empty);
            }
                
            _captureObject.Call("ShowImagePicker", user_data_path, image_folder_name);
        }

        public string GetImagePath()
        {
            if (!_hasObj)
            {
                // With no picker this returns null without creating one.
                return null;
            }

            return _captureObject.Call<string>("GetImagePath");
        }
        //----------------------------------//
        public void SetPickerType(ImagePickerType image_picker_type)
        {
            if (!_hasObj)
            {
                // Without a picker the setting is ignored rather than triggering creation, so
                // CreateImagePicker must run first.
                return;
            }

            _captureObject.Call("SetPickerType", (int)image_picker_type);
        }
        //----------------------------------//
        public void SetMediaType(ImagePickerMediaType media_type)
        {
            if (!_hasObj)
            {
                return;
            }
                
            _captureObject.Call("SetMediaType", (int)media_type);
        }
        //----------------------------------//
        public void SetImagePickerRect(Rect r) 
        {
            if (!_hasObj)
            {
                return;
            }
        }
        //----------------------------------//
        public void SetMaxSize(float size) 
        {
            if (!_hasObj)
            {
                return;
            }
        }

    }
}
