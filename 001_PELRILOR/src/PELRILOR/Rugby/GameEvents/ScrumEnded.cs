/*
 * Field-less event; subscribers act on its type alone, with no payload.
 */
namespace PELRILOR.Rugby.GameEvents
{
    public class ScrumEnded : Event
    {
    }
}
