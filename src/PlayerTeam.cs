// The side of the court a player or a team plays on; TEAM_NONE (0) is "no team" (no winner yet).
public enum PlayerTeam
{
	TEAM_NONE = 0,
	TEAM_A,
	TEAM_B,
}
