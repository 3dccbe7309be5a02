/*
 * Holds one player record stored in a database table. It bundles bio, attributes, render data,
 * match stats, three skills and match status flags. Clone replaces the bio, attributes and render
 * data with their own clones, while every other field comes from a shallow member copy. The
 * ForPosition helpers turn a position into a rating taken from Attributes, and each returns 0 for
 * positions outside its list. All of them except GetOverallForPosition add one to the argument
 * before matching. So the others take a position one below the database position ID, while the
 * overall rating takes the ID itself.
 */
namespace PELRILOR.Rugby
{
  using PELRILOR.Rugby.Gameplay;

  using PELRILOR.Rugby.TeamManagement;


  [ TableName( "players", DefaultTableName = "players_default" )]
  public class PlayerData : DomainEntity
  {
    /// <summary>
    /// Numbering starts at 1, so Jumper is 13 and NumberOfSkills is 14, one more than the count of
    /// real skills.
    /// </summary>
    public enum PlayerSkill
    {
      Command = 1,
      Passer,
      PlayMaker,
      Scoring,
      GoalKicker,
      TacticalKicking,
      CrashBall,
      TackleBreaker,
      Tackling,
      BallWinner,
      DefensiveOrganisation,
      Scrummager,
      Jumper,
      NumberOfSkills,
    }

    /// <summary>
    /// Nothing in this class ties these values to the four bool status flags below, which are set
    /// independently.
    /// </summary>
    public enum PlayerStatus
    {
      HEALTHY = 0,
      INJURED,
      YELLOW_CARDED,
      RED_CARDED,
      SUBBED_OUT,
    }

    public PlayerBio        PlayerBio       = new PlayerBio();
    public PlayerAttributes Attributes      = new PlayerAttributes();
    public PlayerRender     PlayerRender    = new PlayerRender();
    public PlayerGameStats  PlayerStats     = new PlayerGameStats();
    
    public Skill            Skill1;
    public Skill            Skill2;
    public Skill            Skill3;

    public bool             Injured;
    public bool             YellowCarded;
    public bool             RedCarded;
    public bool             HasBeenSubbedOut;

    public string name
    {
      // First and last name are joined with a single space, which remains even when one part is
      // empty.
      get{ return string.Format( "{0} {1}", PlayerBio.FirstName, PlayerBio.LastName );}
    }

    public override string ToString()
    {
      return name;
    }

    public PlayerData Clone()
    {
      // The shallow copy comes first. The three nested objects are then swapped for their own
      // clones, so edits to them do not reach the original; PlayerStats and the skills are not
      // re-cloned.
      PlayerData player = (PlayerData)this.MemberwiseClone();

      player.PlayerBio      = this.PlayerBio.Clone();
      player.Attributes     = this.Attributes.Clone();
      player.PlayerRender   = this.PlayerRender.Clone();

      return player;
    }

    public Position[] GetPlayerPositions()
    {
      // A new array is built on every call, in the order Position1 to Position3 from the bio.
      Position[] positions = new Position[3];

      positions[0] = this.PlayerBio.Position1;
      positions[1] = this.PlayerBio.Position2;
      positions[2] = this.PlayerBio.Position3;

      return positions;
    }

    /// <summary>
    /// Only fly-half and fullback get the Kicking attribute. Every other value, including
    /// out-of-range ones, returns 0.
    /// </summary>
    public int GetKickingForPosition(int position)
    {
      int kicking = 0;

      // Make the ID the same as the position DB
      position++;
      switch ((DB.E_DB_POSITIONS)position)
      {
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_FLY_HALF:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_FULLBACK:
          kicking = Attributes.Kicking;
          break;
        default:
          break;
      }

      return kicking;
    }

    /// <summary>
    /// Averages passing and handling with integer division, which drops the remainder; for example,
    /// 75 and 80 give 77. All fifteen positions are listed, so only values outside them return 0.
    /// </summary>
    public int GetLooseForPosition(int position)
    {
      int handling = 0;

      // Make the ID the same as the position DB
      position++;
      switch ((DB.E_DB_POSITIONS)position)
      {
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_LOOSEHEAD_PROP:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_HOOKER:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_TIGHTHEAD_PROP:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_NUMBER_4_LOCK:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_NUMBER_5_LOCK:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_BLINDSIDE_FLANKER:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_OPENSIDE_FLANKER:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_NUMBER_8:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_SCRUM_HALF:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_FLY_HALF:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_LEFT_WING:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_INSIDE_CENTRE:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_OUTSIDE_CENTRE:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_RIGHT_WING:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_FULLBACK:
          handling = Attributes.Passing + Attributes.Handling;
          handling /= 2;
          break;
        default:
          break;
      }

      return handling;
    }

    /// <summary>
    /// Only the loosehead prop and both locks return LineOuts. The hooker, the tighthead and the
    /// back row get 0.
    /// </summary>
    public int GetLineOutsForPosition(int position)
    {
      int LineOut = 0;

      // Make the ID the same as the position DB
      position++;
      switch ((DB.E_DB_POSITIONS)position)
      {
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_LOOSEHEAD_PROP:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_NUMBER_4_LOCK:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_NUMBER_5_LOCK:
          LineOut = Attributes.LineOuts;
          break;
        default:
          break;
      }

      return LineOut;
    }

    /// <summary>
    /// The front row and both locks return Scrummaging, and every other position returns 0.
    /// </summary>
    public int GetScrummagingForPosition(int position)
    {
      int Scrum = 0;

      // Make the ID the same as the position DB
      position++;
      switch ((DB.E_DB_POSITIONS)position)
      {
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_LOOSEHEAD_PROP:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_HOOKER:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_TIGHTHEAD_PROP:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_NUMBER_4_LOCK:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_NUMBER_5_LOCK:
          Scrum = Attributes.Scrummaging;
          break;
        default:
          break;
      }

      return Scrum;
    }

    /// <summary>
    /// Returns Tackling for every listed position. Both wings are missing from the list and get 0.
    /// </summary>
    public int GetDefendingForPosition(int position)
    {
      int tackle = 0;

      // Make the ID the same as the position DB
      position++;
      switch ((DB.E_DB_POSITIONS)position)
      {
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_LOOSEHEAD_PROP:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_HOOKER:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_TIGHTHEAD_PROP:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_NUMBER_4_LOCK:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_NUMBER_5_LOCK:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_BLINDSIDE_FLANKER:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_OPENSIDE_FLANKER:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_NUMBER_8:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_SCRUM_HALF:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_FLY_HALF:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_INSIDE_CENTRE:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_OUTSIDE_CENTRE:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_FULLBACK:
          tackle = Attributes.Tackling;
          break;
        default:
          break;
      }

      return tackle;
    }

    /// <summary>
    /// The seven back positions average speed, handling and acceleration. For example, 80, 70 and
    /// 75 sum to 225 and give 75, and 80, 70 and 76 also give 75 after truncation.
    /// </summary>
    public int GetAttackForPosition(int position)
    {
      int attacking = 0;

      // Make the ID the same as the position DB
      position++;
      switch ((DB.E_DB_POSITIONS)position)
      {
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_SCRUM_HALF:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_FLY_HALF:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_LEFT_WING:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_INSIDE_CENTRE:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_OUTSIDE_CENTRE:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_RIGHT_WING:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_FULLBACK:
          attacking = Attributes.Speed + Attributes.Handling + Attributes.Acceleration;
          attacking /= 3;
          break;
        default:
          break;
      }

      return attacking;
    }
    
    /// <summary>
    /// Unlike the other helpers, this casts the position without adding one, so it expects the
    /// database position ID directly.
    /// </summary>
    public int GetOverallForPosition(int position)
    {
      int Overall = 0;

      switch ((DB.E_DB_POSITIONS)position)
      {
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_LOOSEHEAD_PROP:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_TIGHTHEAD_PROP:
          // Props, locks and the back row all average the same five attributes.
          Overall += Attributes.Tackling + 
                     Attributes.Strength + 
                     Attributes.Rucking + 
                     Attributes.Scrummaging + 
                     Attributes.LineOuts;

          Overall /= 5;
          break;
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_HOOKER:
          // The hooker adds Hooking to the five forward attributes and divides by six. For
          // example, six values of 70, 70, 70, 70, 90 and 70 give 440 / 6 = 73.
          Overall += Attributes.Tackling + 
                     Attributes.Strength + 
                     Attributes.Rucking + 
                     Attributes.Scrummaging + 
                     Attributes.Hooking + 
                     Attributes.LineOuts;

          Overall /= 6;
          break;
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_NUMBER_4_LOCK:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_NUMBER_5_LOCK:
          Overall += Attributes.Tackling + 
                     Attributes.Strength + 
                     Attributes.Rucking + 
                     Attributes.Scrummaging +
                     Attributes.LineOuts;

          Overall /= 5;
          break;
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_BLINDSIDE_FLANKER:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_OPENSIDE_FLANKER:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_NUMBER_8:
          Overall += Attributes.Tackling + 
                     Attributes.Strength + 
                     Attributes.Rucking + 
                     Attributes.Scrummaging + 
                     Attributes.LineOuts;

          Overall /= 5;
          break;
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_SCRUM_HALF:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_FLY_HALF:
          // Half-backs and fullback average speed, acceleration, handling, passing, kicking and
          // tackling. The centres and wings swap Kicking for Agility.
          Overall += Attributes.Speed + 
                     Attributes.Acceleration + 
                     Attributes.Handling +
                     Attributes.Passing +
                     Attributes.Kicking +
                     Attributes.Tackling;

          Overall /= 6;
          break;
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_LEFT_WING:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_INSIDE_CENTRE:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_OUTSIDE_CENTRE:
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_RIGHT_WING:
          Overall += Attributes.Speed + 
                     Attributes.Acceleration + 
                     Attributes.Agility +
                     Attributes.Handling +
                     Attributes.Passing +
                     Attributes.Tackling;

          Overall /= 6;
          break;
        case DB.E_DB_POSITIONS.E_DB_POSITIONS_FULLBACK:
          Overall += Attributes.Speed + 
                     Attributes.Acceleration + 
                     Attributes.Handling +
                     Attributes.Passing +
                     Attributes.Kicking +
                     Attributes.Tackling;

          Overall /= 6;
          break;
        default:
          break;
      }

      // A position not listed, including an out-of-range value, returns 0.
      return Overall;
    }
  }
}
