using System.Collections;
using UnityEngine;

/// <summary>
/// An engine coroutine that hands back a value: the routine's first yield of a T ends it and
/// becomes Value, every other yield is passed on to the engine. Complete turns true when the
/// routine has ended, with or without a value. Started by owner.StartCoroutine&lt;T&gt;(routine).
/// </summary>
public class Coroutine<T>
{
	private readonly IEnumerator routine;

	public T Value { get; private set; }

	public bool Complete { get; private set; }

	/// <summary>
	/// The engine coroutine underneath; yielding it waits until this one is complete.
	/// </summary>
	public Coroutine coroutine { get; private set; }

	public Coroutine(MonoBehaviour owner, IEnumerator routine)
	{
		this.routine = routine;
		coroutine = owner.StartCoroutine(Run());
	}

	private IEnumerator Run()
	{
		while (routine.MoveNext())
		{
			object yielded = routine.Current;
			if (yielded is T)
			{
				Value = (T)yielded;
				break;
			}
			yield return yielded;
		}
		Complete = true;
	}
}

public static class CoroutineExtensions
{
	public static Coroutine<T> StartCoroutine<T>(this MonoBehaviour owner, IEnumerator routine)
	{
		return new Coroutine<T>(owner, routine);
	}
}
