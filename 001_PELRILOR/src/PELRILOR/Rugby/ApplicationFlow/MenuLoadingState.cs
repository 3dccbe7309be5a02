using System.Collections;
using PELRILOR.Rugby.Menu;

namespace PELRILOR.Rugby.ApplicationFlow
{
    /// <summary>
    /// The front end: loads the menu scene behind the loading screen, waits for the profile and
    /// roster, and pushes the background and the first screen: the main menu, or for a season the
    /// season hub (the match results first when the match just played was completed).
    /// </summary>
    public class MenuLoadingState : State
    {
        public const string SceneName = "Menu";

        private readonly bool seasonHub;

        public MenuLoadingState(string name, bool seasonHub) : base(name)
        {
            this.seasonHub = seasonHub;
        }

        public override IEnumerator Enter(ApplicationFlowController flow, State previous)
        {
            StaticLoadingScreen.SetVisible(true);
            ClearScreens();
            yield return flow.StartCoroutine(LoadScene(SceneName));

            FrontEndDataManager frontEndDataManager = FrontEndDataManager.GetInstance();
            if (frontEndDataManager != null)
            {
                yield return flow.StartCoroutine(frontEndDataManager.WaitForSetup());
            }

            bool worldCup = frontEndDataManager != null && frontEndDataManager.GameMode == FrontEndDataManager.GameModes.WORLD_CUP;
            yield return flow.StartCoroutine(PushScreen(seasonHub && worldCup ? RUGBY_SCREENS.WorldCupBackground : RUGBY_SCREENS.AnimatedBackground));

            if (!seasonHub)
            {
                yield return flow.StartCoroutine(PushScreen(RUGBY_SCREENS.Main));
            }
            else
            {
                GameManager gameManager = GameManager.GetInstance();
                bool matchCompleted = gameManager != null && gameManager.GetGameData() != null && gameManager.GetGameData().Completed;
                yield return flow.StartCoroutine(PushScreen(matchCompleted ? RUGBY_SCREENS.MatchResults : RUGBY_SCREENS.SeasonHub));
            }

            StaticLoadingScreen.SetVisible(false);
        }
    }
}
