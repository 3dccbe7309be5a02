namespace PELRILOR.Rugby
{
    /// <summary>
    /// A player's ratings as the players table stores them (0 to 99; Kicking is the kickaccuracy
    /// column and KickingPower kickpower), plus the match condition: Health and Energy run from 0
    /// to 100. Not to be confused with Gameplay.PlayerAttributes, which reads these for a player on
    /// the pitch.
    /// </summary>
    public class PlayerAttributes
    {
        public int Attack;
        public int Defense;
        public int Speed;
        public int Acceleration;
        public int Agility;
        public int Handling;
        public int Passing;
        public int Kicking;
        public int KickingPower;
        public int GoalKicking;
        public int Tackling;
        public int Strength;
        public int Rucking;
        public int Scrummaging;
        public int Hooking;
        public int LineOuts;
        public int Discipline;
        public int Aggression;
        public int Stamina;
        public int Consistency;
        public int Temperament;
        public int Creativity;
        public int Bravery;
        public int Fitness;

        public float Health;
        public float Energy;

        /// <summary>
        /// Every field is a number, so the copy shares nothing with this one.
        /// </summary>
        public PlayerAttributes Clone()
        {
            return (PlayerAttributes)this.MemberwiseClone();
        }
    }
}
