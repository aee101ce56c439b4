/*
 * Holds frame-rate counter state. Start zeroes the round and frame counts, stores the real time
 * since startup as the interval start, and hides the label if one is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class showFPSLabel : MonoBehaviour
{
    public Text fpsLabel;
    private double lastInterval;
    private float frames;
    private float updateInterval = 1;
    /// <summary>
    /// Static, so every instance shares one value.
    /// </summary>
    public static float fps;
    public int currentRound;
    private int roundsToChangeQuality = 2;

    // Start is called before the first frame update
    void Start()
    {
        currentRound = 0;
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
        
        if (fpsLabel != null)
        {
            fpsLabel.gameObject.SetActive(false); //debug
        }
    }

    public void Update()
    {
    }

    public void checkQualitySetting()
    {
    }
}
