/*
 * Event carrying whether text input is valid and the resulting text.
 */
namespace PELRILOR.Rugby.GameEvents
{
	public class TextInputComplete : Event
	{
		public bool IsValid { get; set; }
		public string ResultText { get; set; }
	}
}
