/*
 * Registers the game's default named input bindings with GameInput, then runs every callback
 * subscribed to the static OnInit delegate. RegisterAndExecute lets other code attach a callback
 * once and run it straight away. Such a callback therefore runs once when it is registered and
 * again each time Init runs.
 */
using PELRILOR.Rugby;
using InputLib;
using UnityEngine;

/// This registers the 'default' keyboard and controller controls for the game
public class GameInputConfig : InputLib.IGameInputConfig
{
    public void Init()
    {
        // Most actions are registered twice under the same name: once with a keyboard key and once
        // with a logical pad button.
        GameInput.AddNamedButton("NextInputDevice", KeyCode.PageUp);
        GameInput.AddNamedButton("NextInputDevice", LogicalInputs.Button.BUTTON10);

        GameInput.AddNamedButton("PreviousInputDevice", KeyCode.PageDown);
        GameInput.AddNamedButton("PreviousInputDevice", LogicalInputs.Button.BUTTON8);

        GameInput.AddNamedButton("Back", KeyCode.Backspace);
        GameInput.AddNamedButton("Back", LogicalInputs.Button.BUTTON6);

        GameInput.AddNamedButton("Start", KeyCode.Space);
        GameInput.AddNamedButton("Start", LogicalInputs.Button.BUTTON7);

        GameInput.AddNamedButton("ToggleAIvsAI", LogicalInputs.Button.BUTTON2);
        GameInput.AddNamedButton("ToggleDummyAI", LogicalInputs.Button.BUTTON0);
        GameInput.AddNamedButton("Reset", LogicalInputs.Button.BUTTON3);
        GameInput.AddNamedButton("Scrum", LogicalInputs.Button.BUTTON1);
        GameInput.AddNamedButton("Lineout", LogicalInputs.Button.BUTTON12);
        // ToggleControlSet is registered as an axis built from two pad buttons, not as a button.
        GameInput.AddNamedAxis("ToggleControlSet", LogicalInputs.Button.BUTTON11, LogicalInputs.Button.BUTTON9);

        GameInput.AddNamedButton("PreviousFrame", KeyCode.LeftArrow);
        GameInput.AddNamedButton("PreviousFrame", LogicalInputs.Button.BUTTON4);

        GameInput.AddNamedButton("NextFrame", KeyCode.RightArrow);
        GameInput.AddNamedButton("NextFrame", LogicalInputs.Button.BUTTON5);

        GameInput.AddNamedButton("StepPreviousFrame", KeyCode.Keypad1);
        GameInput.AddNamedButton("StepNextFrame", KeyCode.Keypad3);

        GameInput.AddNamedButton("GameplayPause", KeyCode.BackQuote);

        // Invoking a delegate with no subscribers would throw a NullReferenceException. Callbacks
        // run only after all the bindings above are added.
        if (OnInit != null)
        {
            OnInit();
        }
    }

    /// <summary>
    /// Adds onInit to OnInit only if an equal delegate is not already in the invocation list, and
    /// runs it immediately when it is added. Returns true when it was already present, in which
    /// case it is neither added nor run again.
    /// </summary>
    public static bool RegisterAndExecute(OnInitFn onInit)
    {
        //find invocation list
        bool found = false;
        if (OnInit != null)
        {
            var list = OnInit.GetInvocationList();
            foreach (OnInitFn fn in list)
            {
                // Delegates compare equal when they have the same target and method, so passing a
                // new delegate over the same method and instance still counts as a duplicate.
                if (fn == onInit)
                {
                    found = true;
                    break;
                }
            }
        }

        if (found == false)
        {
            OnInit += onInit;
            onInit(); //immediately execute callback
        }

        return found;
    }

    /// <summary>
    /// This is a public static field, so code can also assign or add to it directly and skip the
    /// duplicate check.
    /// </summary>
    public static OnInitFn OnInit;
    public delegate void OnInitFn();
}
