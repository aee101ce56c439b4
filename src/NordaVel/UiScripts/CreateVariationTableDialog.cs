/*
 * Fills a list of variation entries each time the dialog is shown and empties it each time it is
 * hidden. OnEnable starts a coroutine that waits for MainApp to supply its variation list, clones
 * the item prefab once per variation plus a final placeholder entry, and has the UITable lay them
 * out. The close and join handlers end by deactivating the object, which runs OnDisable and
 * destroys the entries. The next opening therefore rebuilds the list instead of appending to the
 * old entries.
 */
using NordaVel.NetworkInterface;
using NordaVel.Structs;
using NordaVel.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NordaVel.UiScripts
{
    public class CreateVariationTableDialog : MonoBehaviour
    {
        public GameObject variationHolder;
        public GameObject variationItemPre;
        public GameObject joinButton;
        bool showVariations;
        public GameObject goCheckBox;
        void Awake()
        {
        }
        void OnEnable()
        {
            initVariations();
        }
        private void OnDisable()
        {
            // Destroy is deferred to the end of the frame, so childCount and GetChild(i) stay
            // valid while this loop runs.
            int totalChild = variationHolder.transform.childCount;

            for (int i = 0; i < totalChild; i++)
            {
                GameObject childItem = variationHolder.transform.GetChild(i).gameObject;
                Destroy(childItem);
            }

        }
        public void initVariations()
        {
            StartCoroutine(loadVariations());
        }


        public void onDummyBGClicked()
        {
            StartCoroutine(closeOpenDialogue());
        }
        IEnumerator closeOpenDialogue()
        {
            int siblingsCount = variationHolder.transform.childCount;
            // Stops one short of the last child, which loadVariations makes the placeholder entry,
            // and collapses every other expanded entry before waiting half a second.
            for (int i = 0; i < siblingsCount - 1; i++)
            {
                variationItemUI child = variationHolder.transform.GetChild(i).GetComponent<variationItemUI>();
                if (child.expandedState && child != this)
                {
                    child.expandedState = false;
                }
            }

            yield return new WaitForSeconds(0.5f);

            for (int i = 0; i < siblingsCount - 1; i++)
            {
                variationItemUI child = variationHolder.transform.GetChild(i).GetComponent<variationItemUI>();

            }
        }


        IEnumerator loadVariations()
        {

            // Polls once per frame until the list is set; there is no other way out of this loop,
            // so it never times out.
            while (MainApp.m_mainApp.Variations == null)
            {
                yield return null;
            }

            List<Variation> variations = MainApp.m_mainApp.Variations;

            // Indices follow list order. With three variations the entries get 0, 1 and 2 and the
            // placeholder gets 3, so the placeholder is the last child whenever the holder starts
            // empty.
            int index = 0;
            foreach (Variation item in variations)
            {
                addNewVariationInList(item, index++);
            }
            Variation temp = new Variation();
            temp.m_variationName = "MORE COMING SOON...";
            addDummyVariationInList(temp, index);


            variationHolder.GetComponent<UITable>().Reposition();
        }
        private void addDummyVariationInList(Variation item, int index)
        {
            GameObject variationItem = GameObject.Instantiate(variationItemPre) as GameObject;
            variationItem.transform.SetParent(variationHolder.transform);
            // SetParent keeps the world scale by default, so the local scale is reset to one;
            // otherwise the entry would take a compensating scale under a scaled parent.
            variationItem.transform.localScale = new Vector3(1, 1, 1);

            variationItemUI variationItemUI = variationItem.GetComponent<variationItemUI>();
            variationItemUI.setTitle(item.m_variationName);
            variationItemUI.makeButtonUnclikable();
            variationItemUI.index = index;
            variationItemUI.questionMark.gameObject.SetActive(false);
            variationItem.SetActive(true);
        }
        private void addNewVariationInList(Variation item, int index)
        {
            GameObject variationItem = GameObject.Instantiate(variationItemPre) as GameObject;
            variationItem.transform.SetParent(variationHolder.transform);
            variationItem.transform.localScale = new Vector3(1, 1, 1);

            variationItemUI variationItemUI = variationItem.GetComponent<variationItemUI>();
            variationItemUI.setTitle(item.m_variationName);
            variationItemUI.setDescription(item.m_variationDescription);
            variationItemUI.index = index;
            variationItem.SetActive(true);
        }

        public void OnjoinVariationTableClick()
        {
            // A logged-in user sees the scene-loading dialog before this dialog closes; otherwise
            // the dialog only closes.
            if (MainApp.m_mainApp.IsLoggedIn())
            {
                Util.ShowSceneLoadingDialog();
                deactivateVariations();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        public void OnCloseButtonPressed()
        {
            deactivateVariations();
        }
        private void deactivateVariations()
        {
            if (showVariations)
            {
            }
            gameObject.SetActive(false);
        }

        public void OnShowVariationPressed()
        {
            // Flips the flag and shows it by switching the checkbox button's normal sprite between
            // the names Checked and Unchecked.
            showVariations = !showVariations;
            setCheckBoxState(showVariations);
        }

        private void setCheckBoxState(bool isChecked)
        {
            goCheckBox.GetComponent<UIButton>().normalSprite = isChecked ? "Checked" : "Unchecked";
        }
    }
}
