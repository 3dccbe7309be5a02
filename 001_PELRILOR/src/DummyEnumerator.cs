/*
 * An enumerator over nothing: MoveNext always returns false, Reset does nothing, and Current
 * always throws.
 */
using System;
using System.Collections;

internal class DummyEnumerator : IEnumerator
{
	/// <summary>
	/// A shared instance, usable wherever an empty enumerator is needed.
	/// </summary>
	public static DummyEnumerator Default = new DummyEnumerator();

	public object Current
	{
		get
		{
			throw new InvalidOperationException();
		}
	}

	public bool MoveNext()
	{
		return false;
	}

	public void Reset()
	{
	}
}
