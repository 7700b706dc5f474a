/// <summary>
/// Named states of the game's interface, Start through Incentivised.
/// </summary>
public enum UIStates
{
	Start,
	Home,
	Play,
	Win,
	Loose,
	CharacterSelect,
	Settings,
	Incentivised
}
