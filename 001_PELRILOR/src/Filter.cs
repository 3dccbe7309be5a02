/*
 * Base for filters that turn one entity into a list of strings, with subclasses setting
 * fieldNames.
 */
using System.Collections.Generic;

public abstract class Filter<T>
{
		public string[] fieldNames { get; protected set; }

		protected Filter ()
		{
				
		}

		public abstract List<string> Apply (T entity);
}
