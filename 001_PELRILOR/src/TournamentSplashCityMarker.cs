using UnityEngine;

/// <summary>
/// Behavior class used to attach to city markers to smooth out animation control.
/// </summary>
public class TournamentSplashCityMarker : MonoBehaviour {

    [SerializeField]
    private PELRILOR.Rugby.Menu.TournamentSplashViewController parentSplashScreen;

    private Animator animator;

    public void Awake()
    {
        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Sets this marker to Transition 1, then tells the splash screen to start the next marker,
    /// which chains the markers one after another.
    /// </summary>
    public void OnAnimationComplete()
    {
        if (animator != null)
        {
            animator.SetInteger("Transition", 1);
        }

        if (parentSplashScreen != null)
        {
            parentSplashScreen.AnimateNextCityMarker();
        }
    }

    /// <summary>
    /// Sets Transition -1, the value given to every marker before the chain restarts.
    /// </summary>
    public void Reset()
    {
        if (animator != null)
        {
            animator.SetInteger("Transition", -1);
        }
    }
}
