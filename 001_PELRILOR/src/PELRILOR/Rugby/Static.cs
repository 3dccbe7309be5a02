using PELRILOR.Rugby.ApplicationFlow;
using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// The root of the interface that lives for the whole run (the GUIPrefabs/Static prefab, made
    /// once by ManagerInitializer): it holds the application flow and its states, and lends itself
    /// for coroutines that must outlive the screens. It starts the flow in the title state.
    /// </summary>
    public class Static : MonoBehaviour
    {
        private static Static instance;

        private ApplicationFlowController applicationFlow;
        private States states;

        public static bool Exists()
        {
            return instance != null;
        }

        public static MonoBehaviour GuiRoot
        {
            get { return instance; }
        }

        public static ApplicationFlowController ApplicationFlow
        {
            get { return instance != null ? instance.applicationFlow : null; }
        }

        public static States States
        {
            get { return instance != null ? instance.states : null; }
        }

        private void Awake()
        {
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }

            instance = this;
            DontDestroyOnLoad(gameObject);

            states = new States();
            applicationFlow = GetComponent<ApplicationFlowController>();
            if (applicationFlow == null)
            {
                applicationFlow = gameObject.AddComponent<ApplicationFlowController>();
            }
        }

        private void Start()
        {
            applicationFlow.QueueTransitionTo(states.titleLoadingState);
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
