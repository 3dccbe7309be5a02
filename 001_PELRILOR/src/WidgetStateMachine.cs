/*
 * States are WidgetState components on one GameObject. A transition disables all of them on this
 * object and then enables the target.
 */
using System.Linq;
using UnityEngine;

public abstract class WidgetState : MonoBehaviour
{
    protected WidgetState()
    {
        
    }
}

public class CellSelector : WidgetState
{	
}

public class IdleState : MonoBehaviour
{
    public void OnEnable()
    {
    }

    public void OnDisable()
    {
    }
}

public class WidgetStateMachine : MonoBehaviour
{
    public void DoTransition(WidgetState from, WidgetState to)
    {
        GetComponents<WidgetState>().ToList().ForEach ( state => state.enabled = false );

        // Because the target is enabled after the blanket disable, it ends up enabled even if it
        // was one of the states just switched off.
        to.enabled = true;
    }
}
