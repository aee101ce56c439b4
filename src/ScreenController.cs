/*
 * Defines a component whose Start and Update do nothing.
 */
using UnityEngine;
using NordaVel.UiScripts.GameScreens;

public class ScreenController : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }

}
