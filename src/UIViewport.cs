/*
 * Fits this camera's viewport to the screen rectangle spanned by two world anchors as seen through
 * a source camera, on each late update. Its orthographic size scales with the rectangle height,
 * and the camera is disabled while the top-left anchor is inactive.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour {
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;
#pragma warning disable NAV009
    void Start(){
#pragma warning restore NAV009
		mCam = GetComponent<Camera>();
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

#pragma warning disable NAV009
    void LateUpdate(){
#pragma warning restore NAV009
        if (topLeft != null && bottomRight != null) {
			if ( topLeft.gameObject.activeInHierarchy)
            {

                Vector3 v0 = sourceCamera.WorldToScreenPoint(topLeft.position);
                Vector3 v1 = sourceCamera.WorldToScreenPoint(bottomRight.position);
                // Screen positions are normalized to viewport units from 0 to 1. For example,
                // anchors at (100,600) and (500,200) on a 1000x800 screen give x 0.1, y 0.25,
                // width 0.4 and height 0.5.
                Rect rect = new Rect(v0.x / Screen.width, v1.y / Screen.height,
                (v1.x - v0.x) / Screen.width, (v0.y - v1.y) / Screen.height);
                float size = fullSize * rect.height;

                if (rect != mCam.rect) mCam.rect = rect;
                if (mCam.orthographicSize != size) mCam.orthographicSize = size;
                mCam.enabled = true;
            } 
			else
			{
				mCam.enabled = false;
			}
        }
	}
}
