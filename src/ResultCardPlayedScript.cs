/*
 * Holds references for one result row: a hand name, usage counts for each side and a character
 * image, with no behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultCardPlayedScript : MonoBehaviour {
    public Text hand_Name;
    public Text usedCount_my;
    public Text usedCount_opp;
    public Image selectedChar;

    void Start () {

    }

    void Update () {

    }
}
