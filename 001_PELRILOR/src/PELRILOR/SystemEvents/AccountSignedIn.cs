namespace PELRILOR.SystemEvents
{
    /// <summary>
    /// An account signed in to the platform service.
    /// </summary>
    public class AccountSignedIn : Event
    {
    }
}
