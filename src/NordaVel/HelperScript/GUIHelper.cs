/*
 * Converts screen fractions into pixels using the current Screen size. For example, MakeRect(0.1,
 * 0.2, 0.5, 0.25) on a 1920x1080 screen gives a Rect at (192, 216) sized 960x270.
 */
using UnityEngine;

namespace NordaVel.HelperScript
{
	public class GUIHelper
	{
		public GUIHelper ()
		{
		}

		public static Rect MakeRect (float left , float top , float width , float height)
		{
			float w = Screen.width;
			float h = Screen.height;

			return new Rect (left* w, top *h ,width*w ,height *h);
		}
		public static float HeightToPixel(float percent)
		{

			return percent * Screen.height;
		}
		
		public static float WidthToPixel(float percent)
		{
			
			return percent * Screen.width;
		}
	}
}
