/*
 * Asset that lazily builds its MemoryBudget from Capacity and the asset name; the budget is not
 * serialized, and Capacity edits made after first access do not change it.
 */
using UnityEngine;
using System.Collections.Generic;





public class ScriptableMemoryBudget : ScriptableObject {
	[System.NonSerialized]
	private MemoryBudget budget;
	
	public int Capacity;
	
	public MemoryBudget Budget {
		get {
			if (budget == null)
				budget = new MemoryBudget(Capacity, name);
			return budget;
		}
	}
	
	public void Add(MemoryBudgetItem item) {
		Budget.Add(item);
	}
	
	public void Remove(MemoryBudgetItem item) {
		Budget.Remove(item);
	}
}
