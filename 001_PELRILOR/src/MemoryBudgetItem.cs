/*
 * Pairs an object with its size for a MemoryBudget; equality goes by reference identity of the
 * wrapped object alone, so Size plays no part in matching.
 */
using UnityEngine;
using System;





public class MemoryBudgetItem {
	public MemoryBudgetItem(object obj, int size) {
		this.Object = obj;
		this.Size = size;
	}
	
	public virtual object Object {
		get;
		protected set;
	}
	
	public virtual int Size {
		get;
		protected set;
	}
	
	public override bool Equals(object o) {
		MemoryBudgetItem o2 = (MemoryBudgetItem)o;
		if (o2 == null)
			return false;
		return this.Object == o2.Object;
	}
	
	public override int GetHashCode() {
		if (this.Object == null)
			return 0;
		return this.Object.GetHashCode();
	}
}
