/*
 * One shared instance per flow state; queuing reuses these objects, so a state already waiting is
 * recognised and not queued twice.
 */
namespace PELRILOR.Rugby.ApplicationFlow
{
    /// <summary>
    /// The states of the application flow (Static.States).
    /// </summary>
    public class States
    {
        public readonly TitleLoadingState titleLoadingState = new TitleLoadingState();
        public readonly MenuLoadingState menuLoadingState = new MenuLoadingState("Menu", false);
        /// <summary>
        /// True makes entry open the season hub, or the match results after a completed match,
        /// instead of the main menu.
        /// </summary>
        public readonly MenuLoadingState seasonHubLoadingState = new MenuLoadingState("SeasonMenu", true);
        public readonly MatchLoadingState matchLoadingState = new MatchLoadingState("Match", "Match");
        public readonly MatchLoadingState practiceLoadingState = new MatchLoadingState("Practice", "Practice");
    }
}
