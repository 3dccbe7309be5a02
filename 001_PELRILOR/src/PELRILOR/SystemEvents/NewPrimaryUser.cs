namespace PELRILOR.SystemEvents
{
    /// <summary>
    /// Another user now leads the session; UserManager has his details.
    /// </summary>
    public class NewPrimaryUser : Event
    {
    }
}
