/*
 * Event carrying a ticker message string for subscribers to display.
 */
namespace PELRILOR.Rugby.GameEvents
{
    public class UpdateTicker : Event
    {
        public string Message { get; set; }
    }
}
