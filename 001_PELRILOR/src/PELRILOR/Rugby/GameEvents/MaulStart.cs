/*
 * Field-less event; subscribers react only to this type being fired.
 */
namespace PELRILOR.Rugby.GameEvents
{
    public class MaulStart : Event
    {
    }
}
