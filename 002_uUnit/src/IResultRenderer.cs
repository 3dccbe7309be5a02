/*
 * Contract for presenting a set of test instances and their results.
 */
using System.Collections.Generic;


namespace uUnit
{
	interface IResultRenderer
	{
		void Render(IEnumerable<TestInstance> testInstances);
	}
}
