#if UNITY_IPHONE
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

using libjingleCSharp.Source.talk_base;
using NordaVel.Utils;
using NordaVel.Data;
using NordaVel.NetworkInterface;

#endif
using UnityEngine;


namespace AssemblyCSharp
{
	public class GameCenterHelper : Analytics.MonoSingleton<GameCenterHelper>
	{
	}
}
