/*
 * Field-less event; listeners registered for this exact type react to it.
 */
namespace PELRILOR.Rugby.GameEvents
{
    public class GameReadyToStart : Event
    {
    }
}
