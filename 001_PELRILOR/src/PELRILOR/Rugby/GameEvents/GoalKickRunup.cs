/*
 * Field-less event; firing it alone tells subscribers the goal-kick run-up happened.
 */
namespace PELRILOR.Rugby.GameEvents
{
    public class GoalKickRunup : Event { }
}
