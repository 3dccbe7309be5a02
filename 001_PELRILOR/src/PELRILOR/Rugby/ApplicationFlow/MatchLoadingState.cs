using System.Collections;
using PELRILOR.Rugby.Menu;

namespace PELRILOR.Rugby.ApplicationFlow
{
    /// <summary>
    /// A match or a practice session: marks the game as loading, shows the loading screen with a
    /// tip, drops the menu screens and loads the match scene. The scene's referee finishes the
    /// loading (GameManager.IsGameLoaded) and takes the loading screen down.
    /// </summary>
    public class MatchLoadingState : State
    {
        private readonly string sceneName;

        public MatchLoadingState(string name, string sceneName) : base(name)
        {
            this.sceneName = sceneName;
        }

        public override bool LoadsGameplay
        {
            get { return true; }
        }

        public override IEnumerator Enter(ApplicationFlowController flow, State previous)
        {
            GameManager gameManager = GameManager.GetInstance();
            if (gameManager != null)
            {
                gameManager.IsGameLoaded = false;
                gameManager.IsGameLoading = true;
            }

            StaticLoadingScreen.SetVisible(true);
            if (StaticLoadingScreen.Exists() && StaticLoadingScreen.GetInstance().tip != null)
            {
                flow.StartCoroutine(StaticLoadingScreen.Addtip());
            }

            ClearScreens();
            yield return flow.StartCoroutine(LoadScene(sceneName));
        }
    }
}
