/*
 * Captures the position and rotation of each of a team's player objects into a 15-slot array;
 * slots beyond the team's player count stay null.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    public class TeamReplayFrame
    {
        public TeamReplayFrame(Team team)
        {
            Players = new PlayerReplayFrame[15];

            for (int i = 0; i < team.PlayerGameObjects.Length; ++i)
            {
                GameObject player = team.PlayerGameObjects[i];
                Players[i] = new PlayerReplayFrame(player.transform.position, player.transform.rotation);
            }
        }

        public PlayerReplayFrame[] Players { get; set; }

    }

}
