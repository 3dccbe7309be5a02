/*
 * Event wrapping one Menu.HelpBarMessage, a different type sharing this short name.
 */
namespace PELRILOR.Rugby.GameEvents
{
    public class HelpBarMessage : Event
    {
        public Rugby.Menu.HelpBarMessage Message { get; set; }
    }
}
