/*
 * Shows a message in a UILabel, cached in Awake or looked up lazily from a child named Label.
 */
using UnityEngine;

namespace NordaVel.UiScripts
{
	public class MsgDialog : MonoBehaviour {
		public GameObject goLabel;
		private UILabel uiLabel;
		private void Awake () { 
			uiLabel = goLabel.GetComponent<UILabel>();
		}

		public void setText(string msg) {
			if (uiLabel == null) {
				if (goLabel == null) {
					goLabel = gameObject.transform.Find ("Label").gameObject;
				}
				uiLabel = goLabel.GetComponent<UILabel>();
			}
			uiLabel.text = msg;
		}
	}
}
