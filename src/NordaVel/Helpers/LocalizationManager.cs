using NordaVel.Json;
using UnityEngine;
using NordaVel.Game;
using System.Security.Cryptography;
using Analytics;
using NordaVel.Storage;


namespace NordaVel.Helpers
{
	/// <summary>
	/// Shared singleton instance with no members of its own.
	/// </summary>
	public class LocalizationManager : MonoSingleton<LocalizationManager>
	{
		
	
		
	}
}
