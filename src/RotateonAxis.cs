/*
 * Spins the object about its local Z axis at rotSpeed degrees per second.
 */
using UnityEngine;

public class RotateonAxis : MonoBehaviour {
    public float rotSpeed = 40.0f;

    void Update()
    {
        transform.Rotate(0.0f, 0.0f, rotSpeed * Time.deltaTime);
    }
}
