/*
 * Holds one player's data in six sub-objects (game stats, attributes, bio, special skills, league
 * stats and injury status) and derives ratings from the attributes. Eight component ratings
 * (mental, endurance, kicking, running, ball skills, tackling, toughness and set plays) each
 * combine a few attributes with integer arithmetic and cap at 99, while awareness mixes Attack and
 * Defense with weights chosen by position. Each per-position rating method weights those
 * components, divides, caps at 99, and then lets ModifyRatingBasedOnPreferredPosition scale the
 * result down when the bio's three preferred positions do not include that position.
 * GetOverallRatingAtPosition picks the method from a position id, and IsOutOfPosition checks the
 * bio's current position against the same three preferred slots. The setters update the held
 * sub-objects field by field, either from a string key or from a whole source object.
 */
using System;

using DB;

namespace PELRILOR.Rugby.TeamManagement
{
	public class PlayerInformation
	{
		/// <summary>
		/// Each sub-object is created here and never reassigned by this class; every Set method
		/// below writes into these same instances instead of replacing them.
		/// </summary>
		private GameStats gameStats = new GameStats();
		private PlayerAttributes attributes = new PlayerAttributes();
        private PlayerBio playerBio = new PlayerBio();
        private SpecialSkills specialSkills = new SpecialSkills();
        private LeagueStats leagueStats = new LeagueStats();
        private InjuryStatus injuryStatus = new InjuryStatus();

		public PlayerInformation()
		{
		}

		/// <summary>
		/// The getters return the held fields directly, so they read whatever the setters last
		/// wrote into them.
		/// </summary>
		public PlayerAttributes GetPlayerAttributes()
		{
			return attributes;
		}

        public SpecialSkills GetSpecialSkills()
        {
            return specialSkills;
        }

		public GameStats GetGameStats()
		{
			return gameStats;
		}

        public LeagueStats GetLeagueStats()
        {
            return leagueStats;
        }

        public InjuryStatus GetInjuryStatus()
        {
            return injuryStatus;
        }

		public PlayerBio GetPlayerBio()
		{
			return playerBio;
		}
		
		/// <summary>
		/// Decides from CurrentPosition alone which preferred ids count as a match, then scans
		/// Position1, Position2 and Position3 for any of them.
		/// </summary>
		public bool IsOutOfPosition()
		{
            // Starting at true means that a current position id matched by no case, or a matched
            // one that no preferred slot satisfies, both report out of position.
            bool isOutOfPosition = true;

			// Paired positions share one case, so either id of the pair in any of the three slots
			// counts; for example, a current tighthead prop is in position if Position2.id is 1 or
			// 3.
			switch (playerBio.CurrentPosition.id)
			{
				case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_LOOSEHEAD_PROP):
				case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_TIGHTHEAD_PROP):
					// The preferred slots are compared to integer literals, while the case labels
					// use the enum constants.
					if (playerBio.Position1.id == 3 || playerBio.Position1.id == 1 ||
						playerBio.Position2.id == 3 || playerBio.Position2.id == 1 ||
						playerBio.Position3.id == 3 || playerBio.Position3.id == 1)
					{
						isOutOfPosition = false;	
					}
				break;
				
				case (int)DB.E_DB_POSITIONS.E_DB_POSITIONS_HOOKER:
					if (playerBio.Position1.id == 2 ||
						playerBio.Position2.id == 2 ||
						playerBio.Position3.id == 2)
					{
                        isOutOfPosition = false;
					}
                break;
				
				case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_NUMBER_4_LOCK):
				case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_NUMBER_5_LOCK):
					if (playerBio.Position1.id == 4 || playerBio.Position1.id == 5 ||
						playerBio.Position2.id == 4 || playerBio.Position2.id == 5 ||
						playerBio.Position3.id == 4 || playerBio.Position3.id == 5)
					{
                        isOutOfPosition = false;
					}
                break;
					
				case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_BLINDSIDE_FLANKER):
				case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_OPENSIDE_FLANKER):
					if (playerBio.Position1.id == 7 || playerBio.Position1.id == 6 ||
						playerBio.Position2.id == 7 || playerBio.Position2.id == 6 ||
						playerBio.Position3.id == 7 || playerBio.Position3.id == 6)
					{
                        isOutOfPosition = false;
					}
                break;
				
				case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_NUMBER_8):
					if (playerBio.Position1.id == 8 ||
						playerBio.Position2.id == 8 ||
						playerBio.Position3.id == 8)
					{
                        isOutOfPosition = false;
					}
                break;
				
				case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_SCRUM_HALF):
					if (playerBio.Position1.id == 9 ||
						playerBio.Position2.id == 9 ||
						playerBio.Position3.id == 9)
					{
                        isOutOfPosition = false;
					}
                break;
				
				case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_FLY_HALF):
					if (playerBio.Position1.id == 10 ||
						playerBio.Position2.id == 10 ||
						playerBio.Position3.id == 10)
					{
                        isOutOfPosition = false;
					}
                break;
				
				case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_LEFT_WING):
				case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_RIGHT_WING):
					if (playerBio.Position1.id == 11 || playerBio.Position1.id == 14 ||
						playerBio.Position2.id == 11 || playerBio.Position2.id == 14 ||
						playerBio.Position3.id == 11 || playerBio.Position3.id == 14)
					{
                        isOutOfPosition = false;
					}
                break;
				
				case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_INSIDE_CENTRE):
				case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_OUTSIDE_CENTRE):
					if (playerBio.Position1.id == 12 || playerBio.Position1.id == 13 ||
						playerBio.Position2.id == 12 || playerBio.Position2.id == 13 ||
						playerBio.Position3.id == 12 || playerBio.Position3.id == 13)
					{
                        isOutOfPosition = false;
					}
                break;
				
				case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_FULLBACK):
					if (playerBio.Position1.id == 15 ||
						playerBio.Position2.id == 15 ||
						playerBio.Position3.id == 15)
					{
                        isOutOfPosition = false;
					}
                break;
				
				// Any other current position id leaves the result at true.
				default:
				break;
			}

            return isOutOfPosition;
		}

        /// <summary>
        /// Takes a raw int id and sends each position constant to its rating method. Both members
        /// of a pair reach the same method, so loosehead and tighthead, or left and right wing,
        /// return the same value.
        /// </summary>
        public int GetOverallRatingAtPosition(int position)
        {
            int overallRating = 0;

            switch (position)
            {
                case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_LOOSEHEAD_PROP):
                    overallRating = GetPlayerRatingAsProp();
               break;

                case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_TIGHTHEAD_PROP):
                    overallRating = GetPlayerRatingAsProp();
                break;

                case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_HOOKER):
                    overallRating = GetPlayerRatingAsHooker();
                break;

                case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_NUMBER_4_LOCK):
                    overallRating = GetPlayerRatingAsLock();
                break;

                case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_NUMBER_5_LOCK):
                    overallRating = GetPlayerRatingAsLock();
                break;

                case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_BLINDSIDE_FLANKER):
                    overallRating = GetPlayerRatingAsFlanker();
                break;
				
                case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_OPENSIDE_FLANKER):
                    overallRating = GetPlayerRatingAsFlanker();
                break;
				
				case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_NUMBER_8):
                    overallRating = GetPlayerRatingAsNubmer8();
                break;

                case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_SCRUM_HALF):
                    overallRating = GetPlayerRatingAsScrumHalf();
                break;
				
                case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_FLY_HALF):
                    overallRating = GetPlayerRatingAsFlyHalf();
                break;
				
                case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_LEFT_WING):
                    overallRating = GetPlayerRatingAsWing();
                break;
				
                case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_RIGHT_WING):
                    overallRating = GetPlayerRatingAsWing();
                break;
				
                case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_INSIDE_CENTRE):
                    overallRating = GetPlayerRatingAsCentre();
                break;
				
                case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_OUTSIDE_CENTRE):
                    overallRating = GetPlayerRatingAsCentre();
                break;
				
                case ((int) DB.E_DB_POSITIONS.E_DB_POSITIONS_FULLBACK):
                    overallRating = GetPlayerRatingAsFullBack();
                break;

                // An id that matches no case leaves the rating at 0 instead of calling a rating
                // method.
                default:
                    break;
            }

            return overallRating;
        }

        /// <summary>
        /// Sums four attributes, scales the sum by 10/37 and caps it at 99. For example, all four
        /// at 90 gives 360 * 10 / 37 = 97, while all four at 99 gives 107, which is capped to 99.
        /// </summary>
        public int GetMentalRating()
        {
            int rating = 0;
            rating += attributes.Temperament;
            rating += attributes.Consistency;
            rating += attributes.Bravery;
            rating += attributes.Creativity;
            // Multiplying before dividing keeps the fraction that integer division would otherwise
            // lose.
            rating *= 10;
            rating /= 37;

            // Only the upper bound is capped; the result is not raised to any minimum.
            if (rating > 99)
            {
                rating = 99;
            }

            return rating;
        }

        /// <summary>
        /// Weights Stamina at 85% and Fitness at 20%, so the weights total 105%. Stamina 95 and
        /// Fitness 95 gives (8075 + 1900) / 100 = 99, and any higher pair is capped to 99.
        /// </summary>
        public int GetEnduranceRating()
        {
            int rating = 0;
            rating += (attributes.Stamina * 85);
            rating += (attributes.Fitness * 20);
            rating /= 100;

            if (rating > 99)
            {
                rating = 99;
            }

            return rating;
        }

        /// <summary>
        /// Scales the sum of three kicking attributes by 10/28. All three at 90 gives 2700 / 28 =
        /// 96, and all three at 95 gives 101, which is capped to 99.
        /// </summary>
        public int GetKickingRating()
        {
            int rating = 0;
            rating += attributes.GoalKicking;
            rating += attributes.Kicking;
            rating += attributes.KickingPower;
            rating *= 10;
            rating /= 28;

            if (rating > 99)
            {
                rating = 99;
            }

            return rating;
        }

        /// <summary>
        /// Uses the same 10/28 scaling as kicking, applied to Speed, Acceleration and Agility.
        /// </summary>
        public int GetRunningRating()
        {
            int rating = 0;
            rating += attributes.Speed;
            rating += attributes.Acceleration;
            rating += attributes.Agility;
            rating *= 10;
            rating /= 28;

            if (rating > 99)
            {
                rating = 99;
            }

            return rating;
        }

        /// <summary>
        /// Scales two attributes by 10/19. Passing 90 and Handling 90 gives 1800 / 19 = 94, and
        /// both at 95 gives 100, which is capped to 99.
        /// </summary>
        public int GetBallSkillsRating()
        {
            int rating = 0;
            rating += attributes.Passing;
            rating += attributes.Handling;
            rating *= 10;
            rating /= 19;

            if (rating > 99)
            {
                rating = 99;
            }

            return rating;
        }

        /// <summary>
        /// Weights Tackling at 75% and Aggression at 30%. Tackling 80 and Aggression 60 gives (6000
        /// + 1800) / 100 = 78.
        /// </summary>
        public int GetTacklingRating()
        {
            int rating = 0;
            rating += (attributes.Tackling * 75);
            rating += (attributes.Aggression * 30);
            rating /= 100;

            if (rating > 99)
            {
                rating = 99;
            }

            return rating;
        }

        /// <summary>
        /// Uses the same 10/28 scaling as kicking, applied to Strength, Rucking and Scrummaging.
        /// </summary>
        public int GetToughnessRating()
        {
            int rating = 0;
            rating += attributes.Strength;
            rating += attributes.Rucking;
            rating += attributes.Scrummaging;
            rating *= 10;
            rating /= 28;

            if (rating > 99)
            {
                rating = 99;
            }

            return rating;
        }

        /// <summary>
        /// Uses the same 10/19 scaling as ball skills, applied to LineOuts and Hooking.
        /// </summary>
        public int GetSetPlaysRating()
        {
            int rating = 0;
            rating += attributes.LineOuts;
            rating += attributes.Hooking;
            rating *= 10;
            rating /= 19;

            if (rating > 99)
            {
                rating = 99;
            }

            return rating;
        }

        /// <summary>
        /// Every case sets weights that sum to 100, so the result is a weighted average of Attack
        /// and Defense and is not capped. For a prop with Attack 60 and Defense 80 the result is
        /// (35 * 60 + 65 * 80) / 100 = 73.
        /// </summary>
        public int GetAwarenessRatingByPosition(DB.E_DB_POSITIONS position)
        {
            int attackWeight = 50;
            int defenseWeight = 50;

            switch(position)
            {
                case(DB.E_DB_POSITIONS.E_DB_POSITIONS_LOOSEHEAD_PROP):
                case(DB.E_DB_POSITIONS.E_DB_POSITIONS_HOOKER):
                case(DB.E_DB_POSITIONS.E_DB_POSITIONS_TIGHTHEAD_PROP):
                    attackWeight = 35;
                    defenseWeight = 65;
                break;

                case(DB.E_DB_POSITIONS.E_DB_POSITIONS_LEFT_WING):
                case(DB.E_DB_POSITIONS.E_DB_POSITIONS_RIGHT_WING):
                    attackWeight = 65;
                    defenseWeight = 35;
                break;

                case(DB.E_DB_POSITIONS.E_DB_POSITIONS_NUMBER_4_LOCK):
                case(DB.E_DB_POSITIONS.E_DB_POSITIONS_NUMBER_5_LOCK):
                case(DB.E_DB_POSITIONS.E_DB_POSITIONS_FLY_HALF):
                case(DB.E_DB_POSITIONS.E_DB_POSITIONS_INSIDE_CENTRE):
                case(DB.E_DB_POSITIONS.E_DB_POSITIONS_OUTSIDE_CENTRE):
                    attackWeight = 55;
                    defenseWeight = 45;
                break;

                case(DB.E_DB_POSITIONS.E_DB_POSITIONS_BLINDSIDE_FLANKER):
                case(DB.E_DB_POSITIONS.E_DB_POSITIONS_OPENSIDE_FLANKER):
                case(DB.E_DB_POSITIONS.E_DB_POSITIONS_NUMBER_8):
                    attackWeight = 45;
                    defenseWeight = 55;
                break;

                // Scrum half, fullback and any other value keep the even 50/50 split.
                case(DB.E_DB_POSITIONS.E_DB_POSITIONS_SCRUM_HALF):
                case(DB.E_DB_POSITIONS.E_DB_POSITIONS_FULLBACK):
                default:
                break;
            }

            int rating = 0;
            rating += (attackWeight * attributes.Attack);
            rating += (defenseWeight * attributes.Defense);
            rating /= 100;

            return rating;
        }

        /// <summary>
        /// The component weights sum to 24 but the total is divided by 21, so a player with every
        /// component at 80 scores 1920 / 21 = 91, and every component at 90 gives 102, which is
        /// capped to 99.
        /// </summary>
        public int GetPlayerRatingAsProp()
        {
            int rating = 0;
            // Loosehead is the position used for the awareness weights, and tighthead is passed as
            // the alternative so that either prop counts as preferred in the modifier.
            DB.E_DB_POSITIONS position = DB.E_DB_POSITIONS.E_DB_POSITIONS_LOOSEHEAD_PROP;
            DB.E_DB_POSITIONS altPosition = DB.E_DB_POSITIONS.E_DB_POSITIONS_TIGHTHEAD_PROP;

            rating += (3 * GetMentalRating());
            rating += (3 * GetEnduranceRating());
            // The kicking rating is still computed, but its zero weight adds nothing to the total.
            rating += (0 * GetKickingRating());
            rating += (1 * GetRunningRating());
            rating += (1 * GetBallSkillsRating());
            rating += (3 * GetTacklingRating());
            rating += (7 * GetToughnessRating());
            rating += (2 * GetSetPlaysRating());
            rating += (4 * GetAwarenessRatingByPosition(position));
            rating /= 21;

            if (rating > 99)
            {
                rating = 99;
            }

            // The modifier runs after the cap, so a prop who does not prefer the position scores
            // at most 89 (99 * 90 / 100) or 69 (99 * 70 / 100).
            rating = ModifyRatingBasedOnPreferredPosition(rating, position, altPosition);

            return rating;
        }

        /// <summary>
        /// The weights sum to 27 and the divisor is 24, with set plays weighted more heavily here
        /// than for any other position. Every component at 80 gives 2160 / 24 = 90.
        /// </summary>
        public int GetPlayerRatingAsHooker()
        {
            int rating = 0;
            DB.E_DB_POSITIONS position = DB.E_DB_POSITIONS.E_DB_POSITIONS_HOOKER;

            rating += (3 * GetMentalRating());
            rating += (3 * GetEnduranceRating());
            rating += (0 * GetKickingRating());
            rating += (1 * GetRunningRating());
            rating += (1 * GetBallSkillsRating());
            rating += (4 * GetTacklingRating());
            rating += (5 * GetToughnessRating());
            rating += (6 * GetSetPlaysRating());
            rating += (4 * GetAwarenessRatingByPosition(position));
            rating /= 24;

            if (rating > 99)
            {
                rating = 99;
            }

            // Passing the hooker position as both arguments means that only the hooker itself
            // counts as a preferred match.
            rating = ModifyRatingBasedOnPreferredPosition(rating, position, position);

            return rating;
        }

        /// <summary>
        /// The weights sum to 27 and the divisor is 24, with toughness and set plays weighted 5
        /// each. Every component at 80 gives 90.
        /// </summary>
        public int GetPlayerRatingAsLock()
        {
            int rating = 0;
            // The number 4 lock sets the awareness weights, which are the same 55/45 split as the
            // number 5 lock.
            DB.E_DB_POSITIONS position = DB.E_DB_POSITIONS.E_DB_POSITIONS_NUMBER_4_LOCK;
            DB.E_DB_POSITIONS altPosition = DB.E_DB_POSITIONS.E_DB_POSITIONS_NUMBER_5_LOCK;

            rating += (3 * GetMentalRating());
            rating += (3 * GetEnduranceRating());
            rating += (0 * GetKickingRating());
            rating += (2 * GetRunningRating());
            rating += (3 * GetBallSkillsRating());
            rating += (3 * GetTacklingRating());
            rating += (5 * GetToughnessRating());
            rating += (5 * GetSetPlaysRating());
            rating += (3 * GetAwarenessRatingByPosition(position));
            rating /= 24;

            if (rating > 99)
            {
                rating = 99;
            }

            rating = ModifyRatingBasedOnPreferredPosition(rating, position, altPosition);

            return rating;
        }

        /// <summary>
        /// The weights sum to 30 and the divisor is 27, with tackling weighted most heavily at 7.
        /// Every component at 80 gives 2400 / 27 = 88.
        /// </summary>
        public int GetPlayerRatingAsFlanker()
        {
            int rating = 0;
            DB.E_DB_POSITIONS position = DB.E_DB_POSITIONS.E_DB_POSITIONS_BLINDSIDE_FLANKER;
            DB.E_DB_POSITIONS altPosition = DB.E_DB_POSITIONS.E_DB_POSITIONS_OPENSIDE_FLANKER;

            rating += (3 * GetMentalRating());
            rating += (3 * GetEnduranceRating());
            rating += (0 * GetKickingRating());
            rating += (3 * GetRunningRating());
            rating += (3 * GetBallSkillsRating());
            rating += (7 * GetTacklingRating());
            rating += (5 * GetToughnessRating());
            rating += (2 * GetSetPlaysRating());
            rating += (4 * GetAwarenessRatingByPosition(position));
            rating /= 27;

            if (rating > 99)
            {
                rating = 99;
            }

            rating = ModifyRatingBasedOnPreferredPosition(rating, position, altPosition);

            return rating;
        }

        /// <summary>
        /// The weights sum to 33 and the divisor is 29, with tackling and toughness weighted 6
        /// each. Every component at 80 gives 2640 / 29 = 91.
        /// </summary>
        public int GetPlayerRatingAsNubmer8()
        {
            int rating = 0;
            DB.E_DB_POSITIONS position = DB.E_DB_POSITIONS.E_DB_POSITIONS_NUMBER_8;

            rating += (4 * GetMentalRating());
            rating += (3 * GetEnduranceRating());
            rating += (2 * GetKickingRating());
            rating += (3 * GetRunningRating());
            rating += (3 * GetBallSkillsRating());
            rating += (6 * GetTacklingRating());
            rating += (6 * GetToughnessRating());
            rating += (2 * GetSetPlaysRating());
            rating += (4 * GetAwarenessRatingByPosition(position));
            rating /= 29;

            if (rating > 99)
            {
                rating = 99;
            }

            rating = ModifyRatingBasedOnPreferredPosition(rating, position, position);

            return rating;
        }

        /// <summary>
        /// The weights sum to 33 and the divisor is 29, with kicking, ball skills and awareness
        /// weighted 5 each. Awareness here uses the even 50/50 split, and every component at 80
        /// gives 91.
        /// </summary>
        public int GetPlayerRatingAsScrumHalf()
        {
            int rating = 0;
            DB.E_DB_POSITIONS position = DB.E_DB_POSITIONS.E_DB_POSITIONS_SCRUM_HALF;

            rating += (4 * GetMentalRating());
            rating += (3 * GetEnduranceRating());
            rating += (5 * GetKickingRating());
            rating += (4 * GetRunningRating());
            rating += (5 * GetBallSkillsRating());
            rating += (4 * GetTacklingRating());
            rating += (2 * GetToughnessRating());
            rating += (1 * GetSetPlaysRating());
            rating += (5 * GetAwarenessRatingByPosition(position));
            rating /= 29;

            if (rating > 99)
            {
                rating = 99;
            }

            rating = ModifyRatingBasedOnPreferredPosition(rating, position, position);

            return rating;
        }

        /// <summary>
        /// The weights sum to 30 and the divisor is 27, with mental, kicking, ball skills and
        /// awareness weighted 5 each and set plays ignored. Every component at 80 gives 88.
        /// </summary>
        public int GetPlayerRatingAsFlyHalf()
        {
            int rating = 0;
            DB.E_DB_POSITIONS position = DB.E_DB_POSITIONS.E_DB_POSITIONS_FLY_HALF;

            rating += (5 * GetMentalRating());
            rating += (3 * GetEnduranceRating());
            rating += (5 * GetKickingRating());
            rating += (4 * GetRunningRating());
            rating += (5 * GetBallSkillsRating());
            rating += (2 * GetTacklingRating());
            rating += (1 * GetToughnessRating());
            rating += (0 * GetSetPlaysRating());
            rating += (5 * GetAwarenessRatingByPosition(position));
            rating /= 27;

            if (rating > 99)
            {
                rating = 99;
            }

            rating = ModifyRatingBasedOnPreferredPosition(rating, position, position);

            return rating;
        }

        /// <summary>
        /// The weights sum to 27 and the divisor is 24, with running weighted most heavily at 6.
        /// Left wing sets the awareness weights and right wing is accepted as preferred, and every
        /// component at 80 gives 90.
        /// </summary>
        public int GetPlayerRatingAsWing()
        {
            int rating = 0;
            DB.E_DB_POSITIONS position = DB.E_DB_POSITIONS.E_DB_POSITIONS_LEFT_WING;
            DB.E_DB_POSITIONS altPosition = DB.E_DB_POSITIONS.E_DB_POSITIONS_RIGHT_WING;

            rating += (3 * GetMentalRating());
            rating += (3 * GetEnduranceRating());
            rating += (4 * GetKickingRating());
            rating += (6 * GetRunningRating());
            rating += (4 * GetBallSkillsRating());
            rating += (2 * GetTacklingRating());
            rating += (1 * GetToughnessRating());
            rating += (0 * GetSetPlaysRating());
            rating += (4 * GetAwarenessRatingByPosition(position));
            rating /= 24;

            if (rating > 99)
            {
                rating = 99;
            }

            rating = ModifyRatingBasedOnPreferredPosition(rating, position, altPosition);

            return rating;
        }

        /// <summary>
        /// The weights sum to 30 and the divisor is 27, with tackling weighted most heavily at 5.
        /// Inside centre sets the awareness weights and outside centre is accepted as preferred,
        /// and every component at 80 gives 88.
        /// </summary>
        public int GetPlayerRatingAsCentre()
        {
            int rating = 0;
            DB.E_DB_POSITIONS position = DB.E_DB_POSITIONS.E_DB_POSITIONS_INSIDE_CENTRE;
            DB.E_DB_POSITIONS altPosition = DB.E_DB_POSITIONS.E_DB_POSITIONS_OUTSIDE_CENTRE;

            rating += (3 * GetMentalRating());
            rating += (3 * GetEnduranceRating());
            rating += (4 * GetKickingRating());
            rating += (4 * GetRunningRating());
            rating += (4 * GetBallSkillsRating());
            rating += (5 * GetTacklingRating());
            rating += (3 * GetToughnessRating());
            rating += (0 * GetSetPlaysRating());
            rating += (4 * GetAwarenessRatingByPosition(position));
            rating /= 27;

            if (rating > 99)
            {
                rating = 99;
            }

            rating = ModifyRatingBasedOnPreferredPosition(rating, position, altPosition);

            return rating;
        }

        /// <summary>
        /// The weights sum to 30 and the divisor is 27, with kicking weighted most heavily at 6 and
        /// running at 5. Every component at 80 gives 88.
        /// </summary>
        public int GetPlayerRatingAsFullBack()
        {
            int rating = 0;
            DB.E_DB_POSITIONS position = DB.E_DB_POSITIONS.E_DB_POSITIONS_FULLBACK;

            rating += (4 * GetMentalRating());
            rating += (3 * GetEnduranceRating());
            rating += (6 * GetKickingRating());
            rating += (5 * GetRunningRating());
            rating += (3 * GetBallSkillsRating());
            rating += (4 * GetTacklingRating());
            rating += (1 * GetToughnessRating());
            rating += (0 * GetSetPlaysRating());
            rating += (4 * GetAwarenessRatingByPosition(position));
            rating /= 27;

            if (rating > 99)
            {
                rating = 99;
            }

            rating = ModifyRatingBasedOnPreferredPosition(rating, position, position);

            return rating;
        }

        /// <summary>
        /// Returns the rating unchanged, at 90% or at 70%, depending on how the bio's preferred
        /// positions relate to the rated position. Single-position callers pass the same value as
        /// position and altPosition.
        /// </summary>
        public int ModifyRatingBasedOnPreferredPosition(int rating, DB.E_DB_POSITIONS position, DB.E_DB_POSITIONS altPosition)
        {
            int modifiedRating = 0;

            // A match of either position in any of the three preferred slots keeps the full
            // rating.
            if ( playerBio.Position1.id == (int)position ||
                playerBio.Position1.id == (int)altPosition ||
                playerBio.Position2.id == (int)position ||
                playerBio.Position2.id == (int)altPosition ||
                playerBio.Position3.id == (int)position ||
                playerBio.Position3.id == (int)altPosition)
            {
                modifiedRating = rating;
            }
            else if ( ( playerBio.Position1.id <= 8 && position <= (DB.E_DB_POSITIONS)8) ||
                ( playerBio.Position1.id > 8 && position > (DB.E_DB_POSITIONS)8))
            {
                // Otherwise only Position1 is considered: if it and the rated position lie on the
                // same side of id 8 (both at most 8, or both above), 90% is kept, so 80 becomes
                // 72.
                modifiedRating = rating * 90 / 100;
            }
            else
            {
                // When they lie on opposite sides of id 8, 70% is kept, so 80 becomes 56. Writing
                // rating * 70 / 100 multiplies first, whereas 70 / 100 on its own would be 0 in
                // integer arithmetic.
                modifiedRating = rating * 70 / 100;
            }

            return modifiedRating;
        }

		/// <summary>
		/// Sets one attribute chosen by its exact name. A key that matches no branch, including
		/// null, changes nothing and raises no error.
		/// </summary>
		public void SetPlayerAttribute(string attribute, int value)
		{
			// String.Compare returns 0 only for equal strings under a case-sensitive,
			// culture-aware comparison, so "Attack" matches but "attack" does not.
			if (System.String.Compare(attribute, "Attack") == 0)
			{
				attributes.Attack = value;	
			}
			else if (System.String.Compare(attribute, "Defense") == 0)
			{
				attributes.Defense = value;	
			}	
			else if (System.String.Compare(attribute, "Speed") == 0)
			{
				attributes.Speed = value;	
			}	
			else if (System.String.Compare(attribute, "Acceleration") == 0)
			{
				attributes.Acceleration = value;	
			}	
			else if (System.String.Compare(attribute, "Agility") == 0)
			{
				attributes.Agility = value;	
			}	
			else if (System.String.Compare(attribute, "Handling") == 0)
			{
				attributes.Handling = value;	
			}
			else if (System.String.Compare(attribute, "Passing") == 0)
			{
				attributes.Passing = value;	
			}
			else if (System.String.Compare(attribute, "Kicking") == 0)
			{
				attributes.Kicking = value;	
			}
			else if (System.String.Compare(attribute, "KickingPower") == 0)
			{
				attributes.KickingPower = value;	
			}
			else if (System.String.Compare(attribute, "GoalKicking") == 0)
			{
				attributes.GoalKicking = value;	
			}
			else if (System.String.Compare(attribute, "Tackling") == 0)
			{
				attributes.Tackling = value;	
			}
			else if (System.String.Compare(attribute, "Strength") == 0)
			{
				attributes.Strength = value;	
			}
			else if (System.String.Compare(attribute, "Rucking") == 0)
			{
				attributes.Rucking = value;	
			}
			else if (System.String.Compare(attribute, "Scrummaging") == 0)
			{
				attributes.Scrummaging = value;	
			}
			else if (System.String.Compare(attribute, "Hooking") == 0)
			{
				attributes.Hooking = value;	
			}
			else if (System.String.Compare(attribute, "LineOuts") == 0)
			{
				attributes.LineOuts = value;	
			}
			else if (System.String.Compare(attribute, "Discipline") == 0)
			{
				attributes.Discipline = value;	
			}
			else if (System.String.Compare(attribute, "Aggression") == 0)
			{
				attributes.Aggression = value;	
			}
			else if (System.String.Compare(attribute, "Stamina") == 0)
			{
				attributes.Stamina = value;	
			}
			else if (System.String.Compare(attribute, "Consistancy") == 0)
			{
				// The key checked here is spelled Consistancy and it sets Consistency, so a caller
				// must pass that exact spelling; passing "Consistency" changes nothing.
				attributes.Consistency = value;	
			}
			else if (System.String.Compare(attribute, "Temperament") == 0)
			{
				attributes.Temperament = value;	
			}
			else if (System.String.Compare(attribute, "Creativity") == 0)
			{
				attributes.Creativity = value;	
			}
			else if (System.String.Compare(attribute, "Bravery") == 0)
			{
				attributes.Bravery = value;
            }
            else if (System.String.Compare(attribute, "Fitness") == 0)
            {
                attributes.Fitness = value;
            }
		}

        /// <summary>
        /// Copies all 24 attributes one at a time into the held object instead of assigning
        /// newAttributes to the field. An attribute added to PlayerAttributes also needs its own
        /// line here to be carried over.
        /// </summary>
        public void SetPlayerAttributes(PlayerAttributes newAttributes)
        {
            attributes.Attack = newAttributes.Attack;
            attributes.Defense = newAttributes.Defense;
            attributes.Speed = newAttributes.Speed;
            attributes.Acceleration = newAttributes.Acceleration;
            attributes.Agility = newAttributes.Agility;
            attributes.Handling = newAttributes.Handling;
            attributes.Passing = newAttributes.Passing;
            attributes.Kicking = newAttributes.Kicking;
            attributes.KickingPower = newAttributes.KickingPower;
            attributes.GoalKicking = newAttributes.GoalKicking;
            attributes.Tackling = newAttributes.Tackling;
            attributes.Strength = newAttributes.Strength;
            attributes.Rucking = newAttributes.Rucking;
            attributes.Scrummaging = newAttributes.Scrummaging;
            attributes.Hooking = newAttributes.Hooking;
            attributes.LineOuts = newAttributes.LineOuts;
            attributes.Discipline = newAttributes.Discipline;
            attributes.Aggression = newAttributes.Aggression;
            attributes.Stamina = newAttributes.Stamina;
            attributes.Consistency = newAttributes.Consistency;
            attributes.Temperament = newAttributes.Temperament;
            attributes.Creativity = newAttributes.Creativity;
            attributes.Bravery = newAttributes.Bravery;
            attributes.Fitness = newAttributes.Fitness;
        }

        /// <summary>
        /// Works like SetPlayerAttribute, using exact-name matching over 13 flags, and an unknown
        /// key is ignored. Its "Tackling" key sets the skill flag, which is separate from the
        /// Tackling attribute.
        /// </summary>
        public void SetSpecialSkill(string attribute, bool value)
        {
			if (System.String.Compare(attribute, "Command") == 0)
			{
				specialSkills.Command = value;	
			}
			else if (System.String.Compare(attribute, "Passer") == 0)
			{
				specialSkills.Passer = value;	
			}
			else if (System.String.Compare(attribute, "Playmaker") == 0)
			{
				specialSkills.Playmaker = value;	
			}
			else if (System.String.Compare(attribute, "Scoring") == 0)
			{
				specialSkills.Scoring = value;	
			}
			else if (System.String.Compare(attribute, "GoalKicker") == 0)
			{
				specialSkills.GoalKicker = value;	
			}
			else if (System.String.Compare(attribute, "TacticalKicking") == 0)
			{
				specialSkills.TacticalKicking = value;	
			}
			else if (System.String.Compare(attribute, "CrashBall") == 0)
			{
				specialSkills.CrashBall = value;	
			}
			else if (System.String.Compare(attribute, "TackleBreaker") == 0)
			{
				specialSkills.TackleBreaker = value;	
			}
			else if (System.String.Compare(attribute, "Tackling") == 0)
			{
				specialSkills.Tackling = value;	
			}
			else if (System.String.Compare(attribute, "BallWinner") == 0)
			{
				specialSkills.BallWinner = value;	
			}
			else if (System.String.Compare(attribute, "DefensiveOrganisation") == 0)
			{
				specialSkills.DefensiveOrganisation = value;	
			}
			else if (System.String.Compare(attribute, "Scrummager") == 0)
			{
				specialSkills.Scrummager = value;	
			}
			else if (System.String.Compare(attribute, "Jumper") == 0)
			{
				specialSkills.Jumper = value;	
			}
        }

        /// <summary>
        /// Copies all 13 skill flags into the held object, so the field itself is left in place.
        /// </summary>
        public void SetSpecialSkills(SpecialSkills newSpecialSkills)
        {
			specialSkills.Command = newSpecialSkills.Command;
			specialSkills.Passer = newSpecialSkills.Passer;
			specialSkills.Playmaker = newSpecialSkills.Playmaker;
			specialSkills.Scoring = newSpecialSkills.Scoring;
			specialSkills.GoalKicker = newSpecialSkills.GoalKicker;
			specialSkills.TacticalKicking = newSpecialSkills.TacticalKicking;
			specialSkills.CrashBall = newSpecialSkills.CrashBall;
			specialSkills.TackleBreaker = newSpecialSkills.TackleBreaker;
			specialSkills.Tackling = newSpecialSkills.Tackling;
			specialSkills.BallWinner = newSpecialSkills.BallWinner;
			specialSkills.DefensiveOrganisation = newSpecialSkills.DefensiveOrganisation;
			specialSkills.Scrummager = newSpecialSkills.Scrummager;
			specialSkills.Jumper = newSpecialSkills.Jumper;
        }

		/// <summary>
		/// Height, weight, foot preference and the two names are written straight into the held
		/// bio.
		/// </summary>
		public void SetHeight(int height)
		{
			playerBio.Height = height;
		}

		public void SetWeight(int weight)
		{
			playerBio.Weight = weight;
		}

		public void SetFootPreference(string footPreference)
		{
			playerBio.FootPreference = footPreference;
		}
		
		/// <summary>
		/// The index selects preferred slot 1, 2 or 3; any other index, or a null
		/// FrontEndDataManager instance, leaves the bio unchanged. IsOutOfPosition and the rating
		/// modifier later read the id of whatever GetPosition returns here.
		/// </summary>
		public void SetPosition(int index, int position)
		{
            FrontEndDataManager frontEndDataManager = FrontEndDataManager.GetInstance();
            if(frontEndDataManager != null)
            {
                switch(index)
                {
                    case 1:
                        playerBio.Position1 = frontEndDataManager.GetPosition(position);
                    break;

                    case 2:
                        playerBio.Position2 = frontEndDataManager.GetPosition(position);
                    break;

                    case 3:
                        playerBio.Position3 = frontEndDataManager.GetPosition(position);
                    break;
                }
            }
		}
		
		public void SetFirstName(string firstName)
		{
			playerBio.FirstName = firstName;
		}
		public void SetLastName(string lastName)
		{
			playerBio.LastName = lastName;
		}

        /// <summary>
        /// Copies 16 bio fields into the held bio. FirstName and LastName are not among them, so
        /// they keep the values set by SetFirstName and SetLastName.
        /// </summary>
        public void SetPlayerBio(PlayerBio newPlayerBio)
        {
            playerBio.ID = newPlayerBio.ID;
            playerBio.SoundID = newPlayerBio.SoundID;
            playerBio.Position1 = newPlayerBio.Position1;
            playerBio.Position2 = newPlayerBio.Position2;
            playerBio.Position3 = newPlayerBio.Position3;
            playerBio.CurrentPosition = newPlayerBio.CurrentPosition;
            playerBio.JerseyNumber = newPlayerBio.JerseyNumber;
            playerBio.Height = newPlayerBio.Height;
            playerBio.Weight = newPlayerBio.Weight;
            playerBio.Nationality = newPlayerBio.Nationality;
            playerBio.YearOfBirth = newPlayerBio.YearOfBirth;
            playerBio.MonthOfBirth = newPlayerBio.MonthOfBirth;
            playerBio.DayOfBirth = newPlayerBio.DayOfBirth;
            playerBio.FootPreference = newPlayerBio.FootPreference;
            playerBio.GoalKickStyle = newPlayerBio.GoalKickStyle;
            playerBio.PlayerPortrait = newPlayerBio.PlayerPortrait;
        }

        /// <summary>
        /// Copies 18 fields, including match-state values such as HasBeenSubbed, IsCurrentlyCarded
        /// and CurrentStamina as well as the scoring and card counts.
        /// </summary>
        public void SetGameStats(GameStats newGameStats)
        {
            gameStats.Penalties = newGameStats.Penalties;
            gameStats.PenaltyAttempts = newGameStats.PenaltyAttempts;
            gameStats.Conversions = newGameStats.Conversions;
            gameStats.ConversionAttempts = newGameStats.ConversionAttempts;
            gameStats.DropGoals = newGameStats.DropGoals;
            gameStats.DropGoalAttempts = newGameStats.DropGoalAttempts;
            gameStats.YellowCards = newGameStats.YellowCards;
            gameStats.RedCards = newGameStats.RedCards;
            gameStats.PlayerOfMatch = newGameStats.PlayerOfMatch;
            gameStats.Tries = newGameStats.Tries;
            gameStats.Tackles = newGameStats.Tackles;
            gameStats.LineoutTakes = newGameStats.LineoutTakes;
            gameStats.FlyHalfRuns = newGameStats.FlyHalfRuns;
            gameStats.FlyHalfKicks = newGameStats.FlyHalfKicks;
            gameStats.FlyHalfPasses = newGameStats.FlyHalfPasses;
            gameStats.HasBeenSubbed = newGameStats.HasBeenSubbed;
            gameStats.IsCurrentlyCarded = newGameStats.IsCurrentlyCarded;
            gameStats.CurrentStamina = newGameStats.CurrentStamina;
        }

        /// <summary>
        /// Copies the 10 league totals; these share their names with the first ten fields that
        /// SetGameStats copies.
        /// </summary>
        public void SetLeagueStats(LeagueStats newLeagueStats)
        {
            leagueStats.Penalties = newLeagueStats.Penalties;
            leagueStats.PenaltyAttempts = newLeagueStats.PenaltyAttempts;
            leagueStats.Conversions = newLeagueStats.Conversions;
            leagueStats.ConversionAttempts = newLeagueStats.ConversionAttempts;
            leagueStats.DropGoals = newLeagueStats.DropGoals;
            leagueStats.DropGoalAttempts = newLeagueStats.DropGoalAttempts;
            leagueStats.YellowCards = newLeagueStats.YellowCards;
            leagueStats.RedCards = newLeagueStats.RedCards;
            leagueStats.PlayerOfMatch = newLeagueStats.PlayerOfMatch;
            leagueStats.Tries = newLeagueStats.Tries;
        }

        /// <summary>
        /// Copies both injury fields into the held object.
        /// </summary>
        public void SetInjuryStatus(InjuryStatus newInjuryStatus)
        {
            injuryStatus.InjuryDuration = newInjuryStatus.InjuryDuration;
            injuryStatus.Injury = newInjuryStatus.Injury;
        }

	}
}
