/*
 * Shows epic, rare and common counts as labelled texts. Initialize stores the counts, and text is
 * written only after Start has run, so values set earlier appear when Start or OnEnable calls
 * setValueToUI.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrizeInfoScript : MonoBehaviour
{
    public Text epicCountText;
    public Text rareCountText;
    public Text commonCountText;
    private bool isStartCalled = false;
    int epicCount;
    int rareCount;
    int commonCount;

    void Start()
    {
        isStartCalled = true;
        setValueToUI();
    }

    /// <summary>
    /// Negative counts are clamped to zero. For example, Initialize(-2, 3, 0) shows 0 epic, 3 rare,
    /// 0 common.
    /// </summary>
    public void Initialize(int epicCountValue, int rareCountValue, int commonCountValue)
    {
        epicCount = epicCountValue;
        rareCount = rareCountValue;
        commonCount = commonCountValue;
        if (epicCount < 0)
        {
            epicCount = 0;
        }
        if (rareCount < 0)
        {
            rareCount = 0;
        }
        if (commonCount < 0)
        {
            commonCount = 0;
        }
        setValueToUI();
    }

    private void setValueToUI()
    {
        if (!isStartCalled)
        {
            return;
        }

        epicCountText.text = epicCount.ToString() + " epic";
        rareCountText.text = rareCount.ToString() + " rare";
        commonCountText.text = commonCount.ToString() + " common";
    }

    void OnEnable()
    {
        setValueToUI();
    }
}
