/*
 * Controls one stored phrase entry in a list. Tapping it appends its text plus a space to the
 * ChatPanel input field. Deleting it hides the entry, removes the phrase from PDM.txt in
 * persistent data and closes the gap in the list.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;

namespace NordaVel.UiScripts
{
    public class PDMHandler : MonoBehaviour
    {
        public GameObject deleteButton;

        void OnEnable()
        {

        }

        public void onPDMPressed(GameObject text)
        {
            string msg = text.GetComponent<Text>().text;
            ChatPanel chat = GameObject.FindGameObjectWithTag("ChatPanel").GetComponent<ChatPanel>();
            InputField input = chat.inputField.GetComponent<InputField>();
            input.text += msg + " ";
        }

        public void setDeleteButtonActive(bool val)
        {
            deleteButton.SetActive(val);
        }

        public void onDeletePressed()
        {
            gameObject.SetActive(false);
            string path = Application.persistentDataPath + "/PDM.txt";
            if(File.Exists(path))
            {
                string data = FileHelper.ReadAllText(path);
                string msg = transform.Find("Label").GetComponent<UILabel>().text;
                // PDM.txt stores phrases separated by "-". The first phrase is removed with its
                // trailing dash and any later one with its dashes replaced by a single dash: in "hi-ok-bye-",
                // deleting "ok" replaces "-ok-" with "-" and leaves "hi-bye-".
                if (data.StartsWith(msg + "-"))
                {
                    msg = msg + "-";
                    data = data.Substring(msg.Length);
                }
                else
                {
                    msg = "-" + msg + "-";
                    data = data.Replace(msg, "-");
                }
                FileHelper.WriteAllText(path,data);
            }
            repositionAllPDMs();
        }

        /// <summary>
        /// Moves each active sibling lying below this entry up by this entry's height plus 10,
        /// closing the gap. Example: deleting an entry at y = -100 with height 40 moves siblings at
        /// y = -150 and y = -200 up to -100 and -150. This entry is already inactive by now, so it
        /// is skipped.
        /// </summary>
        void repositionAllPDMs()
        {
            Transform parent = gameObject.transform.parent;
            int count = parent.childCount;
            float currPos = gameObject.transform.localPosition.y;
            float height = gameObject.GetComponent<UISprite>().localSize.y + 10;
            for(int i = 0; i < count; i++)
            {
                Transform child = parent.GetChild(i);
                if(child.gameObject.activeInHierarchy)
                {
                    if (child.localPosition.y < currPos)
                    {
                        child.localPosition = new Vector3(child.localPosition.x, child.localPosition.y + height, child.localPosition.z);
                    }
                }
            }
        }

    }
}
