/// <summary>
/// Kinds of reward event, from packs and opened presents to unlocks, tournament endings and a first
/// Facebook login.
/// </summary>
public enum RewardType
{
	Pack,
	NotificationItemsGiven,
	ChallengeChestOpened,
	LikeUsBooster,
	BoosterUnlock,
	Song,
	PresentOpened,
	GateUnlock,
	VipProgramUnlocked,
	DailyQuestsUnlocked,
	TournamentUnlocked,
	TournamentEnded,
	FirstTimeFacebookLogin
}
