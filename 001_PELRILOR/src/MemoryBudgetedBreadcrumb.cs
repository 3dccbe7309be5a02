/*
 * Component whose budget comes from a delegate; it destroys itself during its first LateUpdate.
 */
using UnityEngine;


public class MemoryBudgetedBreadcrumb : MonoBehaviour, IMemoryBudgetProvider {
	
	public System.Func<MemoryBudget> fetchBudget;
	
	public MemoryBudget Budget {
		get {
			return fetchBudget();
		}
	}
	
	private void LateUpdate() {
		Destroy(this);
	}
}
