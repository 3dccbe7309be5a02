/// <summary>
/// Something that can say which memory budget the items it loads count against.
/// </summary>
public interface IMemoryBudgetProvider {
	MemoryBudget Budget { get; }
}
