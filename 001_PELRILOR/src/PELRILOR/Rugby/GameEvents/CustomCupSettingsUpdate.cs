/*
 * Field-less event; firing it alone signals the custom cup settings update.
 */
namespace PELRILOR.Rugby.GameEvents
{
	public class CustomCupSettingsUpdate : Event
	{

	}
}
