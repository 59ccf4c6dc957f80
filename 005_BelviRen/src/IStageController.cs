using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Lobby;

namespace BelviRen
{
	/// <summary>
	/// Stage control: restart, quit or update the profile with a LobbyReturnType, and open settings
	/// with an event initiator.
	/// </summary>
	public interface IStageController {
		void Restart();
		void Quit(LobbyReturnType onboarding, bool needOpenShop);
		void UpdateProfile(LobbyReturnType onboarding);
        void OpenSettings(GenericEvent.EventInitiator initiator);
    }
}
