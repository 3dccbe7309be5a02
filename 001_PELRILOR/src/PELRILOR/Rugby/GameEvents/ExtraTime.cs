/*
 * Three events with one public field each: first-half flag, extra-time count, sudden-death count.
 */
namespace PELRILOR.Rugby.GameEvents
{
    public class InExtraTime : Event
    {
        public bool IsFirstHalf;
    }

    public class ExtraTime : Event
    {
        public int ExtraTimeCount;
    }

    public class SuddenDeath : Event
    {
        public int SuddenDeathCount;
    }
}
