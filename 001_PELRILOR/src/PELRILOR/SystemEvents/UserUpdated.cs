namespace PELRILOR.SystemEvents
{
    /// <summary>
    /// The user on a pad signed in or out.
    /// </summary>
    public class UserUpdated : Event
    {
        public int ControllerIdx { get; set; }
        public bool SignedIn { get; set; }
    }
}
