/*
 * Holds a league's name and its list of teams. The list starts empty and is exposed directly, so
 * callers add and remove teams on it.
 */
namespace PELRILOR.Rugby
{
  using System.Collections.Generic;

  using Gameplay;

  public class League
  {
    private string name;
    private List<Team> teams;

    public League( string name )
    {
      teams = new List<Team>();
      this.name = name;
    }

    public string Name
    {
      get { return name;}
      set { name = value;}
    }
    public List<Team> Teams
    {
      get { return teams; }
    }
  }
}
