/*
 * Columns a renderer can sort test results by: name, result and duration.
 */
namespace uUnit
{
    namespace Renderer
    {
        enum SortColumn
        {
            Name, Result, Duration
        }
    }
}
