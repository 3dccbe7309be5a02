namespace PELRILOR.Rugby.Menu
{
    /// <summary>
    /// The menu inputs a widget can register an action for.
    /// </summary>
    public enum InputType
    {
        aButton,
        bButton,
        xButton,
        yButton,
        startButton,
        l1,
        l2,
        r1,
        r2,
        r3,
        dPad,
        analogStickOne,
        analogStickTwo,
    }
}
