/*
 * Plain data holders: a named view listing callouts, each pairing an input type with text.
 */
namespace PELRILOR.Rugby.Menu {
	using System.Collections.Generic;
	
	public class CallOutDefinition {
		public InputType CallOutType;		
		public string CallOutText;
	}
	
	public class ControllerView {		
		
		public string name;
		public List<CallOutDefinition> calloutDefinitions = new List<CallOutDefinition>();
	}
}
