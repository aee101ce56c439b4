using UnityEngine;
using NativePluginScripting;
using NordaVel.UiScripts.GameScreens;
using NordaVel.UiScripts.GameScreens.TransitionScreens;

/// <summary>
/// Start and Update do nothing here.
/// </summary>
public class ScreenController : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }

}
