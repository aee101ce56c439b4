/*
 * Declares three panel kinds: login, guest login and user profile.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using NordaVel.Utils;


using NordaVel.ThirdPartyHandler;

namespace NordaVel.UiScripts
{
	enum EPanelType
	{
		ePanelTypeLogin,
		ePanelTypeGuestLogin,
		ePanelTypeUserProfile
	};
}
