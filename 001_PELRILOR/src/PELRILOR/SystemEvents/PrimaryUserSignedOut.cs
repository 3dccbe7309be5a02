namespace PELRILOR.SystemEvents
{
    /// <summary>
    /// The user who leads the session signed out.
    /// </summary>
    public class PrimaryUserSignedOut : Event
    {
        public int UserId { get; set; }
    }
}
