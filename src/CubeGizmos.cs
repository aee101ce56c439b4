/*
 * Marks this object's position in the editor Scene view with a gizmo chosen by whichGizmos. 0
 * draws a cyan wire cube with edge 0.1, 1 a magenta wire sphere, and 2 and 3 red and yellow solid
 * spheres of radius 0.1; other values draw nothing.
 */
using UnityEngine;

public class CubeGizmos : MonoBehaviour
{
	public int whichGizmos;
	private void OnDrawGizmos()
	{
		switch (whichGizmos)
		{
			case 0:
				Gizmos.color = Color.cyan;
				Gizmos.DrawWireCube(transform.position, new Vector3(0.1f, 0.1f,0.1f));
				break;
			case 1:
				Gizmos.color = Color.magenta;
				Gizmos.DrawWireSphere(transform.position, 0.1f);
				break;
			case 2:
				Gizmos.color = Color.red;
				Gizmos.DrawSphere(transform.position, 0.1f);
				break;
			case 3:
				Gizmos.color = Color.yellow;
				Gizmos.DrawSphere(transform.position, 0.1f);
				break;
		}
	}
}
