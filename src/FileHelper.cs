/*
 * Static wrappers over System.IO.File. WriteAllText and WriteAllBytes catch every exception and
 * report it through UnityEngine.Debug.LogError, and AppendAllText discards failures silently.
 * ReadAllText and ReadAllBytes let exceptions reach the caller.
 */
using System;
using System.IO;

using UnityEngine;


public class FileHelper
{
	public FileHelper ()
	{
	}
	
	public static bool Exists (string fileName)
	{
				
		return File.Exists (fileName); 

	}

	public static void WriteAllText (string filePath, string fileText)
	{
		try 
		{
			File.WriteAllText (filePath, fileText);

		} catch (Exception)   {
			UnityEngine.Debug.LogError ("Error Writing text to file");

		}
	}

	public static void WriteAllBytes (string path, byte[] data)
	{
		try 
		{
			File.WriteAllBytes (path, data);
		} catch (Exception) {
			UnityEngine.Debug.LogError ("Error Writing Bytes to file");
		}
	}

	public static void AppendAllText (string fileName, string text)
	{
		try 
		{
				
			File.AppendAllText (fileName, text);
		} catch (Exception) 
		{
		}
	
	}
	
	public static string ReadAllText (string filePath)
	{
		return File.ReadAllText (filePath); 

	}

	public static byte[] ReadAllBytes (string localFilePath)
	{
		return File.ReadAllBytes (localFilePath); 
	}

}
