// The tests read the runner's results through uUnit's internal types.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]
