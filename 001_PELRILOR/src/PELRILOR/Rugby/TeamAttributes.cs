namespace PELRILOR.Rugby
{
    /// <summary>
    /// A team's cached ratings from the teams table, 0 to 99 each.
    /// </summary>
    public class TeamAttributes
    {
        public int Attacking;
        public int Defending;
        public int Flair;
        public int Kicking;
        public int LineOuts;
        public int Loose;
        public int Overall;
        public int Scrummaging;
        public int Stamina;
        public int Technique;
    }
}
