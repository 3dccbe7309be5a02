/*
 * Passes the team lists and back-end flag that the stats screen's Init reads.
 */
using System.Collections.Generic;
using PELRILOR.Rugby;
using PELRILOR.Rugby.Audio;
using PELRILOR.Rugby.Gameplay;

public class PlayerStatsScreenData
{
    public List<TeamData> gameplayTeamsInfo;
    public List<Team> gameplayTeams;
    public bool IsInBackEnd;
}
