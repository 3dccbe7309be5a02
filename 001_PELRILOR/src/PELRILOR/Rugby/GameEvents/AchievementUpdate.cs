/*
 * Event data pairing a controller ID and stat with a float Value and a Replace-or-Increase change
 * type.
 */
namespace PELRILOR.Rugby.GameEvents
{
    using System;
    using PELRILOR;
    
    public class AchievementUpdate : Event
    {
        public enum ChangeType {
            Replace,
            Increase,
        }

        public int ControllerID { get; set; }
        public PlayerStatData.Stats Stat { get; set; }
        public float Value { get; set; }
        public ChangeType Type { get; set; }
    }
}
