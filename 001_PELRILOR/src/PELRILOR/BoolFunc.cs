namespace PELRILOR
{
    /// <summary>
    /// A condition polled each frame, as Player.WaitForBool does.
    /// </summary>
    public delegate bool BoolFunc();
}
