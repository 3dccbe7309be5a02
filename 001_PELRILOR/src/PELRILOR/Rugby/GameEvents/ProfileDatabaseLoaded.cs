/*
 * Field-less event; subscribers act on its type alone, with no payload.
 */
using PELRILOR.Rugby.GameEvents;

namespace PELRILOR.Rugby.GameEvents
{
    public class ProfileDatabaseLoaded : Event
    {
    }
}
