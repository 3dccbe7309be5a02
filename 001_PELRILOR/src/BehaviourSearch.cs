/// <summary>
/// What one player's behaviour search found (BehaviourLogic.Searches, Root.RecentLogEntry), also
/// kept in a replay frame (PlayerReplayFrame.Search). Nothing in the game fills one in or reads one
/// yet, so it has no members.
/// </summary>
public class BehaviourSearch
{
}
