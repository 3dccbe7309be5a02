/*
 * Event naming a stat, a float Value defaulting to 0, and a change kind defaulting to increase.
 */
namespace PELRILOR.Rugby.GameEvents
{
    using PELRILOR;
    public class StatChanged : Event
    {
        public enum Change
        {
            increase,
            set,
        }
        
        public PlayerStatData.Stats Stat { get; set; }
        public Change Type = Change.increase;
        public float Value = 0f;
    }
}
