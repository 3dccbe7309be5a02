namespace PELRILOR.Rugby.Gameplay
{
    /// <summary>
    /// The prompt that shows which button opens the pause menu: a control prompt of its own
    /// beside the control prompt slots, which ControlPromptManager shows and hides on its own.
    /// </summary>
    public class PausePrompt : ControlPrompt
    {
    }
}
