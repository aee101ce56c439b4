/*
 * Turns image bytes, Resources textures and downloaded pictures into Unity sprites, and writes
 * image bytes to files. downloadPicFromURL first looks for a cache file named from the URL under
 * the persistent data path and builds the sprite from it. Otherwise it downloads with WWW, sets
 * the sprite on the Image and saves a PNG copy under that name. downloadPicForgoogle always
 * downloads and saves to a fixed avatar file, after which the login manager is told to refresh
 * avatar data. The IEnumerator methods must be started as coroutines by a MonoBehaviour.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.IO;
using NordaVel.Data;

namespace NordaVel.Helpers
{
	public class ImageHelper
	{
		public ImageHelper ()
		{
		}			
		
		/// <summary>
		/// Returns null when no file exists at the path, which callers read as a cache miss.
		/// </summary>
		private byte[] getSavedImage(string Path)
		{
			if(File.Exists(Path))
			{	
				byte[] bytes = System.IO.File.ReadAllBytes (Path);
				return  bytes;										
			}
			else{
				return null;
			}
		}

        public	Sprite getSpriteFromByteArray(byte[] imageArray_)
		{			
			// The 4x4 size is a placeholder that LoadImage resizes to the decoded image; this
			// sprite pivots at its centre, while the downloaded sprites below pivot at (0, 0).
			Texture2D Tex2D  	= new Texture2D(4, 4, TextureFormat.ARGB32, false);
			Tex2D.LoadImage(imageArray_);
			
			Sprite spr = Sprite.Create (Tex2D, new Rect (0, 0, Tex2D.width, Tex2D.height), new Vector2 (0.5f, 0.5f));
			
			return spr;
		}
		
		public static IEnumerator saveImage(string path,byte[] data)
		{			
    		// A null path or null data writes nothing, and write errors are swallowed; the single
    		// yield lets this run as a coroutine or be yielded from another one.
    		if( path != null && data != null)
    		{
    			try{					
					System.IO.File.WriteAllBytes(path, data);					
				}catch(System.Exception e)
				{}
			}
			yield return null;			
    	}
		
		private static string getCacheFileName(string url_)
		{
			foreach (char c in System.IO.Path.GetInvalidFileNameChars())
				url_ = url_.Replace(c, '_');
			return url_;
		}
		
		public static Sprite GetResourceImage(string resourceName)
		{
			string path = resourceName;			
            Texture2D Tex2D = new Texture2D(4, 4, TextureFormat.ARGB32, false);
            // The 4x4 texture is replaced by the loaded asset, so resourceName must name a
            // Texture2D in a Resources folder for the width and height reads below.
            Tex2D = Resources.Load(path) as Texture2D;
            Sprite spr = Sprite.Create (Tex2D, new Rect (0, 0, Tex2D.width, Tex2D.height), new Vector2 (0.5f, 0.5f));
			return spr;
        }
		
		public static void saveAvatarImage(string path,byte[] data)
		{			
    		if( path != null && data != null)
    		{
    			try{					
					System.IO.File.WriteAllBytes(path, data);					
					// Runs only after the write succeeds.
					Analytics.MonoSingleton<LoginhandleManager>.Instance.UpdateUserAvatarData ();
				}
				catch(System.Exception e)
				{

				}
			}
			
    	}

		public static void DownloadImage(MonoBehaviour monoObj, string link)
		{
			monoObj.StartCoroutine(DownloadImage_(monoObj,link));
		}


		private static IEnumerator DownloadImage_(MonoBehaviour monoObj, string link)
		{
			WWW pic = new WWW (link);
			yield return pic;
			if (pic.error == null) {
				// A failed download saves nothing and leaves any existing file in place.
				monoObj.StartCoroutine(saveImage (AppData.GIFTS_IMAGE, pic.bytes));
			}		
		}
		
        public	IEnumerator downloadPicForgoogle(string url_, Image image_)
		{
			if (!string.IsNullOrEmpty(url_) )
			{
				byte[] savedImage_ = getSavedImage(Application.persistentDataPath + "/" +"player_avatar.png");
				WWW www = new WWW(url_);
				yield return www;
				
				Texture2D Tex2D = new Texture2D(4, 4, TextureFormat.ARGB32, false);
				if (null == www.error)
				{	
					www.LoadImageIntoTexture(Tex2D);
					Sprite spr = new Sprite() ;
						spr = Sprite.Create (Tex2D, new Rect (0, 0, Tex2D.width, Tex2D.height), new Vector2 (0f, 0f));
					image_.sprite = spr;
					image_.overrideSprite = spr;
					www.Dispose();
					// The texture is re-encoded, so the avatar file is PNG whatever format was
					// downloaded.
					saveAvatarImage(Application.persistentDataPath + "/" +"player_avatar.png",Tex2D.EncodeToPNG());
				}
			}
		}	
		
		public	IEnumerator downloadPicFromURL(string url_, Image image_)
		{
			if (!string.IsNullOrEmpty(url_) )
			{
				// A file name built from the URL is used as the cache file under the persistent data path.
				byte[] savedImage_ = getSavedImage(Application.persistentDataPath + "/" + getCacheFileName(url_));
				
				// A cached file skips the network request entirely.
				if(savedImage_!= null)
				{			
					Sprite spr = getSpriteFromByteArray(savedImage_);
					image_.sprite = spr;
					image_.overrideSprite = spr;
				}
				else
				{
					WWW www = new WWW(url_);
					yield return www;

					Texture2D Tex2D = new Texture2D(4, 4, TextureFormat.ARGB32, false);
					if (null == www.error)
					{	
						www.LoadImageIntoTexture(Tex2D);
                        Sprite spr = new Sprite();
						spr = Sprite.Create (Tex2D, new Rect (0, 0, Tex2D.width, Tex2D.height), new Vector2 (0f, 0f));
						image_.sprite = spr;
						image_.overrideSprite = spr;
						www.Dispose();
						// Yielding the enumerator runs the save as a nested coroutine.
						yield return saveImage(Application.persistentDataPath + "/" +getCacheFileName(url_),Tex2D.EncodeToPNG());
					}
				}
			}
		}		
	}
}
