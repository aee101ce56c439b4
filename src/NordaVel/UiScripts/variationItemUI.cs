/*
 * Holds one entry of the variation list: its title text, its question-mark object and an expanded
 * flag. A click starts reEnableTweener, whose part before the first yield runs at once and
 * collapses expanded siblings. Only after that does this entry flip its own flag.
 */
using NordaVel.Utils;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
namespace NordaVel.UiScripts
{
    public class variationItemUI : MonoBehaviour
    {
        public GameObject title;
        public GameObject questionMark;

        public bool expandedState;

        public int index;
        void OnEnable()
        {

        }

        private void OnDisable()
        {
        }
        public void setTitle(string text)
        {
            // The title object must carry a UnityEngine.UI Text component.
            title.GetComponent<Text>().text = text;
        }
        public void setDescription(string desc)
        {

        }

        public void makeButtonUnclikable()
        {
        }

        public void onAnimationOver()
        {
            StartCoroutine(reEnableTweener());
            expandedState = !expandedState;
            if (expandedState)
            {
            }
            else
            {
            }
        }

        public void OnClick()
        {
            StartCoroutine(reEnableTweener());
            expandedState = !expandedState;
            if (expandedState)
            {
            }
            else
            {
            }
        }

        IEnumerator reEnableTweener()
        {
            // Needs a parent. The loop skips the last sibling, which the dialog fills with its
            // placeholder entry, and then the coroutine waits half a second.
            int siblingsCount = transform.parent.childCount;
            for (int i = 0; i < siblingsCount - 1; i++)
            {
                variationItemUI child = transform.parent.GetChild(i).GetComponent<variationItemUI>();
                if (child.expandedState && child != this)
                {
                    child.expandedState = false;
                }
            }

            yield return new WaitForSeconds(0.5f);

            for (int i = 0; i < siblingsCount - 1; i++)
            {
                variationItemUI child = transform.parent.GetChild(i).GetComponent<variationItemUI>();

            }
        }
    }
}
