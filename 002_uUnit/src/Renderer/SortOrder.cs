/*
 * Directions in which a renderer's result list can be sorted, including none.
 */
namespace uUnit.Renderer
{
	enum SortOrder
	{
		NoSort,
		Descending,
		Ascending,
	}
}
