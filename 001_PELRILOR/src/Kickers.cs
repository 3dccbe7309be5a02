/// <summary>
/// Groups five integer slots, one per kicking role, with no behaviour of its own.
/// </summary>
public class Kickers
{
  public int LongKicker;
  public int ShortKicker;
  public int LongPunter;
  public int ShortPunter;
  public int KickoffTaker;
}
