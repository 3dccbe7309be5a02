/*
 * Component exposing the runtime budget of an assigned ScriptableMemoryBudget asset.
 */
using UnityEngine;



public class MemoryBudgeted : MonoBehaviour, IMemoryBudgetProvider {
	
	public ScriptableMemoryBudget budget;
	
	public MemoryBudget Budget {
		get {
			return budget.Budget;
		}
	}
}
