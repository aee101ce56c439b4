/*
 * Declares an empty singleton MonoBehaviour with no members of its own.
 */
using UnityEngine;
using NordaVel.Game;
using System.Security.Cryptography;
using Analytics;


namespace NordaVel.Helpers
{
	public class LocalizationManager : MonoSingleton<LocalizationManager>
	{
		
	
		
	}
}
