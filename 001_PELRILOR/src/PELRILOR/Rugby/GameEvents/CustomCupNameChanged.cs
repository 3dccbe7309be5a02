/*
 * Event carrying the new custom cup name as a plain string.
 */
namespace PELRILOR.Rugby.GameEvents
{
	public class CustomCupNameChanged : Event
	{
		public string Name { get; set; }
	}
}
