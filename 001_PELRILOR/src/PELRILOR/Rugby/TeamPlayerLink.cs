namespace PELRILOR.Rugby
{
    /// <summary>
    /// A row of the team_player_links table: one player's place in one team's squad. A class, so
    /// an edit made through a list element changes the link every roster holding it sees.
    /// </summary>
    public class TeamPlayerLink
    {
        public int id;
        public int teamId;
        public PlayerData player;
        public Position position;
        public int jerseyNumber;

        /// <summary>
        /// A separate link to the same player and position: giving the copy another position or
        /// player leaves this link as it is.
        /// </summary>
        public TeamPlayerLink Clone()
        {
            return (TeamPlayerLink)this.MemberwiseClone();
        }
    }
}
