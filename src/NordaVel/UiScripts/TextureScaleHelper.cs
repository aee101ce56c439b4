/*
 * Resizes a Texture2D in place by point sampling or bilinear filtering, splitting the destination
 * rows across threads. ThreadedScale stores the source pixels, the output buffer, the sizes and
 * the ratios in static fields. It starts worker threads on row ranges and scales the last range on
 * the calling thread. It then waits on a mutex-guarded counter before writing the result back.
 * Because that state is static, two scales must not run at the same time.
 */
using System;
using System.Threading;
using UnityEngine;

namespace NordaVel.UiScripts
{
	/// <summary>
	/// Texture scale.
	/// </summary>
	public class TextureScaleHelper
	{
		/// <summary>
		/// The thread data.
		/// </summary>
		public class ThreadData
		{
			public int start, end;

			public ThreadData (int _start, int _end)
			{
				start = _start;
				end = _end;
			}
		}

		/// <summary>
		/// These are shared by all workers, and each thread writes only its own rows of newColors,
		/// so the arrays need no locking.
		/// </summary>
		private static Color32[] texColors, newColors;
		private static int w, w2, h;
		private static float ratioX, ratioY;
		/// <summary>
		/// This counts finished row ranges, and ThreadedScale polls until it equals the number of
		/// ranges.
		/// </summary>
		private static int finishCount;
		private static Mutex mutex;

		/// <summary>
		/// Point the specified tex, newWidth and newHeight.
		/// </summary>
		/// <param name="tex">Tex.</param>
		/// <param name="newWidth">New width.</param>
		/// <param name="newHeight">New height.</param>
		public static void Point (Texture2D tex, int newWidth, int newHeight)
		{
			ThreadedScale (tex, newWidth, newHeight, false);
		}

		/// <summary>
		/// Bilinear the specified tex, newWidth and newHeight.
		/// </summary>
		/// <param name="tex">Tex.</param>
		/// <param name="newWidth">New width.</param>
		/// <param name="newHeight">New height.</param>
		public static void Bilinear (Texture2D tex, int newWidth, int newHeight)
		{
			ThreadedScale (tex, newWidth, newHeight, true);
		}

		/// <summary>
		/// Threadeds the scale.
		/// </summary>
		/// <param name="tex">Tex.</param>
		/// <param name="newWidth">New width.</param>
		/// <param name="newHeight">New height.</param>
		/// <param name="useBilinear">If set to <c>true</c> use bilinear.</param>
		private static void ThreadedScale (Texture2D tex, int newWidth, int newHeight, bool useBilinear)
		{
			texColors = tex.GetPixels32 ();
			newColors = new Color32[newWidth * newHeight];
			if (useBilinear) {
				// Bilinear maps the last source column across the new width, so width 4 to 7 gives
				// ratioX = 3/7 ≈ 0.43.
				ratioX = 1f / ((float)newWidth / (tex.width - 1));
				ratioY = 1f / ((float)newHeight / (tex.height - 1));
			} else {
				// Point sampling uses the plain source-to-destination ratio: width 4 to 2 gives
				// ratioX 2, so destination column 1 reads source column 2.
				ratioX = ((float)tex.width) / newWidth;
				ratioY = ((float)tex.height) / newHeight;
			}
			w = tex.width;
			h = tex.height;
			w2 = newWidth;

			// A newHeight of 0 makes cores 0, and the next division then throws.
			var cores = Mathf.Min (SystemInfo.processorCount, newHeight);
			// Example: height 10 on 4 cores gives slice 2, so three threads take rows 0–2, 2–4 and
			// 4–6, and the caller takes 6–10, absorbing the remainder.
			var slice = newHeight / cores;

			finishCount = 0;
			if (mutex == null) {
				mutex = new Mutex (false);
			}
			if (cores > 1) {
				int i = 0;
				for (i = 0; i < cores - 1; i++) {
					ThreadData threadData = new ThreadData (slice * i, slice * (i + 1));
					ParameterizedThreadStart ts = useBilinear ? new ParameterizedThreadStart (BilinearScale) : new ParameterizedThreadStart (PointScale);
					Thread thread = new Thread (ts);
					thread.Start (threadData);
				}
				ThreadData threadData2 = new ThreadData (slice * i, newHeight);
				if (useBilinear) {
					BilinearScale (threadData2);
				} else {
					PointScale (threadData2);
				}
				// This polls every millisecond until every range, including the caller's own, has
				// counted in.
				while (finishCount < cores) {
					Thread.Sleep (1);
				}
			} else {
				ThreadData threadData = new ThreadData (0, newHeight);
				if (useBilinear) {
					BilinearScale (threadData);
				} else {
					PointScale (threadData);
				}
			}

			// The Unity texture calls run on the calling thread only after all workers finish, and
			// the workers touch only the arrays.
			tex.Resize (newWidth, newHeight);
			tex.SetPixels32 (newColors);
			// Apply uploads the new pixels so the resized texture takes effect.
			tex.Apply ();
		}

		//--------------------//
		public static void BilinearScale (System.Object obj)
		{
			ThreadData threadData = (ThreadData)obj;
			for (var y = threadData.start; y < threadData.end; y++) {
				int yFloor = (int)Mathf.Floor (y * ratioY);
				var y1 = yFloor * w;
				// The lower row is clamped to h - 1, so the last rows blend with themselves
				// instead of reading past the image.
				var y2 = Mathf.Min (h - 1, yFloor + 1) * w;
				var yw = y * w2;

				for (var x = 0; x < w2; x++) {
					// Clamping to w - 2 keeps xFloor + 1 inside the row. With ratio 3/7, x = 6
					// gives 2.57, so the floor is 2 and the lerp is 0.57 between columns 2 and 3.
					int xFloor = (int)Mathf.Min (Mathf.Floor (x * ratioX), w - 2);
					var xLerp = x * ratioX - xFloor;
					newColors [yw + x] = ColorLerpUnclamped (ColorLerpUnclamped (texColors [y1 + xFloor], texColors [y1 + xFloor + 1], xLerp),
						ColorLerpUnclamped (texColors [y2 + xFloor], texColors [y2 + xFloor + 1], xLerp),
                        y * ratioY - yFloor);
				}
			}

			// The mutex makes the increment atomic across workers.
			mutex.WaitOne ();
			finishCount++;
			mutex.ReleaseMutex ();
		}
		//--------------------//
		public static void PointScale (System.Object obj)
		{
			ThreadData threadData = (ThreadData)obj;
			for (var y = threadData.start; y < threadData.end; y++) {
				var thisY = (int)(ratioY * y) * w;
				var yw = y * w2;
				for (var x = 0; x < w2; x++) {
					// Truncating ratioX * x picks the source pixel at or left of the mapped point,
					// and thisY already holds that row's start offset.
					newColors [yw + x] = texColors [(int)(thisY + ratioX * x)];
				}
			}
			mutex.WaitOne ();
			finishCount++;
			mutex.ReleaseMutex ();
		}
		//--------------------//
		private static Color32 ColorLerpUnclamped (Color32 c1, Color32 c2, float value)
		{
			// The byte casts truncate, and with value between 0 and 1 each channel stays within
			// 0–255.
			return new Color32 ((byte)(c1.r + (c2.r - c1.r) * value),
				(byte)(c1.g + (c2.g - c1.g) * value),
				(byte)(c1.b + (c2.b - c1.b) * value),
				(byte)(c1.a + (c2.a - c1.a) * value));
		}

	}
}
