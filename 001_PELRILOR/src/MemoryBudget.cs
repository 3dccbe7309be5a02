/*
 * Tracks memory use against a capacity by counting references to items: a distinct item adds its
 * Size once and subtracts it only when its last reference is removed. Items match through
 * MemoryBudgetItem.Equals, so two items wrapping the same object count as one.
 * MemoryBudgetExceeded fires when a newly added distinct item brings Size to or past Capacity.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MemoryBudget
{
	public MemoryBudget() {
		this.Capacity = int.MaxValue;
	}
	
	public MemoryBudget(int capacity) {
		this.Capacity = capacity;
	}
	
	public MemoryBudget(int capacity, string name) {
		this.Capacity = capacity;
		this.Name = name;
	}
	
	public MemoryBudget(string name) {
		this.Capacity = int.MaxValue;
		this.Name = name;
	}
	
	public static MemoryBudget Unbudgeted {
		get {
			if (MemoryBudget.unbudgetedBudget == null)
				MemoryBudget.unbudgetedBudget = new MemoryBudget("Unbudgeted");
			return MemoryBudget.unbudgetedBudget;
		}
	}
	
	public delegate void OnMemoryBudgetExceeded(MemoryBudget budget);
	public event OnMemoryBudgetExceeded MemoryBudgetExceeded;

	/// <summary>
	/// Adding one item of size 100 twice leaves Size at 100 with a count of 2, and only the first
	/// add can raise the event.
	/// </summary>
	public void Add(MemoryBudgetItem item) {
		int itemIndex = items.IndexOf(item);
		if (itemIndex >= 0)
			itemCounts[itemIndex]++;
		else {
			items.Add(item);
			itemCounts.Add(1);
			Size += item.Size;
			if (Size >= Capacity && MemoryBudgetExceeded != null)
				MemoryBudgetExceeded(this);
		}
	}

	/// <summary>
	/// Continuing that example, the first Remove drops the count to 1 and the second removes the
	/// item and takes Size back to 0.
	/// </summary>
	public void Remove(MemoryBudgetItem item) {
		int itemIndex = items.IndexOf(item);
		if (itemIndex < 0)
			Debug.LogError("MemoryPool " + Name + " does not contain " + item);
		else if (itemCounts[itemIndex] > 1) {
			itemCounts[itemIndex]--;
		}
		else {
			items.RemoveAt(itemIndex);
			itemCounts.RemoveAt(itemIndex);
			
			Size -= item.Size;
		}		
	}
	
	public void DebugDump() {
		for (int i = 0; i < items.Count; ++i) {
			Debug.Log(items[i].Object + " (" + items[i].Size + ") references " + itemCounts[i]);
		}
	}
	
	public int Capacity {
		get;
		protected set;
	}
	
	public int Size {
		get;
		protected set;
	}
	
	private static MemoryBudget unbudgetedBudget;
	
	public string Name;

	private List<MemoryBudgetItem> items = new List<MemoryBudgetItem>();
	private List<int> itemCounts = new List<int>();
}
