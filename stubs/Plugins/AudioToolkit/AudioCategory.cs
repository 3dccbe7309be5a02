// A plain stand-in for the audio toolkit's AudioCategory, not the real one: a named volume that the
// audio objects of the category share.
public class AudioCategory
{
	public string Name;
	public float Volume = 1f;

	public AudioCategory(string name)
	{
		Name = name;
	}
}
