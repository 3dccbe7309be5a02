/*
 * Simulates one rugby fixture statistically and writes the outcome back to the fixture and to
 * per-player career totals in a SQLite database. SimulateGame builds a TeamDataSimulation for each
 * side and runs the foul, injury, try, drop goal and penalty generators for regulation. When a
 * draw is not allowed and the score or two-leg aggregate is level, it repeats those generators for
 * overtime and then goes to sudden death and a shootout. Every generator draws from
 * UnityEngine.Random, updates per-player game stats and team counters on homeTeam and awayTeam,
 * and appends RugbySimulationEvent records tagged with currentFixture's InstanceID. Scores are not
 * kept as running totals; they are recomputed from team counters at 5 per try, 2 per conversion
 * and 3 per penalty or drop goal. EndCompletedGame must follow SimulateGame on the same instance
 * to copy results into a fixture, and it then clears the shared state.
 */
using UnityEngine;
using System.Collections.Generic;
using PELRILOR.Rugby.TeamManagement;
using DB;

namespace PELRILOR.Rugby.SimEngine
{
	public class RugbySimulation
	{
		/// <summary>
		/// Phase passed to each generator. Only OVERTIME changes scoring chances, and SUDDEN_DEATH
		/// only changes foul and injury counts. GOAL_KICKS reaches the default branches, so it
		/// yields no fouls or injuries and uses the regulation scoring chances.
		/// </summary>
		public enum GameState
		{
			REGULATION,
			OVERTIME,
			SUDDEN_DEATH,
			GOAL_KICKS
		}

		/// <summary>
		/// Fixture being simulated; its InstanceID is stamped on every event. SimulateGame sets it
		/// and EndCompletedGame resets it to null, so generators need it set before they run.
		/// </summary>
		private GameData							currentFixture = null;

		/// <summary>
		/// Per-match state for each side. SimulateGame replaces whatever SetHomeTeam and
		/// SetAwayTeam stored, and EndCompletedGame nulls both.
		/// </summary>
		private TeamDataSimulation					homeTeam = null;
		private TeamDataSimulation 					awayTeam = null;

		/// <summary>
		/// Events produced for the current fixture; each generator appends to it and
		/// EndCompletedGame clears it.
		/// </summary>
		private List<RugbySimulationEvent>			simEvents	= new List<RugbySimulationEvent>();

		public RugbySimulation ()
		{

		}

		/// <summary>
		/// Stores a team without rebuilding it; a team set here is replaced once SimulateGame runs
		/// on a valid fixture.
		/// </summary>
		public void SetHomeTeam(TeamDataSimulation simulationTeam)
		{
			homeTeam = simulationTeam;
		}

		public void SetAwayTeam(TeamDataSimulation simulationTeam)
		{
			awayTeam = simulationTeam;
		}

		/// <summary>
		/// Sets up the team rosters.
		/// </summary>
		public void SetUpRosters()
		{
			// Both sides must be assigned first; the home roster is set up before the away one.
			homeTeam.SetUpRoster();
			awayTeam.SetUpRoster();
		}

		/// <summary>
		/// Simulates an actual game.
		/// </summary>
		/// <param name="newFixture">The fixture to be simulated.</param>
		public void SimulateGame(GameData newFixture, bool canEndInDraw, GameData lastGameFixture)
		{
			// A null or already completed fixture is ignored: no teams are built, no events are
			// generated and nothing is saved.
			if(newFixture != null && !newFixture.Completed)
			{
						// Main Game Area
				currentFixture = newFixture;
				// Fresh simulation objects on each call, so counters from an earlier game on this
				// instance don't carry over. The human-controlled flags go in with the team and
				// come back out through GetIsUserTeam in EndCompletedGame.
				homeTeam = new TeamDataSimulation(newFixture.HomeTeam, newFixture.IsHomeTeamHumanControlled);
				awayTeam = new TeamDataSimulation(newFixture.AwayTeam, newFixture.IsAwayTeamHumanControlled);

				SetUpRosters();

				// Fouls and injuries run before any scoring, so card and injury updates reach the
				// team objects before try scorers and kickers are picked with GetPlayerIdForEvent.
				GenerateFouls(GameState.REGULATION);
				GenerateInjuries(GameState.REGULATION);
				GenerateTriesScored(GameState.REGULATION);
				GenerateDropGoals(GameState.REGULATION);
				GeneratePenaltyKicks(GameState.REGULATION);

				// Points come from the team counters, not from the events: 5 per try, 2 per
				// conversion, 3 per penalty goal and 3 per drop goal. For example, 3 tries, 2
				// conversions and 1 penalty give 15 + 4 + 3 = 22.
				int homePointsFromGame	= ((5 * homeTeam.GetTriesScored()) + (2 * homeTeam.GetConversions()) + (3 * homeTeam.GetPenaltyGoals()) + (3 * homeTeam.GetDropGoals()));
				int awayPointsFromGame	= ((5 * awayTeam.GetTriesScored()) + (2 * awayTeam.GetConversions()) + (3 * awayTeam.GetPenaltyGoals()) + (3 * awayTeam.GetDropGoals()));

				int homePointsFromTwoLegs = homePointsFromGame;
				int awayPointsFromTwoLegs = awayPointsFromGame;

				// For a second leg, this game's home points are added to lastGameFixture's away
				// score, and the reverse for the away side. With a first leg of 20–15 and this
				// game at 10–12, home totals 15 + 10 = 25 and away totals 20 + 12 = 32, so no
				// overtime is played.
				if(lastGameFixture != null)
				{
					homePointsFromTwoLegs	= lastGameFixture.AwayScore + homePointsFromGame;
					awayPointsFromTwoLegs	= lastGameFixture.HomeScore + awayPointsFromGame;
				}

				if(!canEndInDraw)
				{
					// Overtime is played if the aggregate (a single game's score) is level.
					if(homePointsFromTwoLegs == awayPointsFromTwoLegs)
					{
								// Overtime Active Time
						GenerateFouls(GameState.OVERTIME);
						// Overtime events go through the same team objects as regulation, with
						// scoring chances cut to roughly 10..20 percent. The points below are
						// re-read from those objects once overtime finishes.
						GenerateInjuries(GameState.OVERTIME);
						GenerateTriesScored(GameState.OVERTIME);
						GenerateDropGoals(GameState.OVERTIME);
						GeneratePenaltyKicks(GameState.OVERTIME);

						// Same formula as the regulation total. The aggregate is rebuilt from
						// scratch instead of being adjusted by the overtime difference.
						homePointsFromGame	= ((5 * homeTeam.GetTriesScored()) + (2 * homeTeam.GetConversions()) + (3 * homeTeam.GetPenaltyGoals()) + (3 * homeTeam.GetDropGoals()));
						awayPointsFromGame	= ((5 * awayTeam.GetTriesScored()) + (2 * awayTeam.GetConversions()) + (3 * awayTeam.GetPenaltyGoals()) + (3 * awayTeam.GetDropGoals()));
						
						homePointsFromTwoLegs = homePointsFromGame;
						awayPointsFromTwoLegs = awayPointsFromGame;
						
						if(lastGameFixture != null)
						{
							homePointsFromTwoLegs	= lastGameFixture.AwayScore + homePointsFromGame;
							awayPointsFromTwoLegs	= lastGameFixture.HomeScore + awayPointsFromGame;
						}
						
						// Still level after overtime: sudden death runs, and the shootout is
						// reached only if sudden death reports no winner.
						if(homePointsFromTwoLegs == awayPointsFromTwoLegs)
						{
									// Sudden Death
							if(!ProcessSuddenDeath())
								ProcessPenaltyKickShootout();
						}
					}
				}

				// Career totals are saved for both squads on every path through a valid fixture.
				// SimulateGame itself never writes the score to the fixture; that is left to
				// EndCompletedGame.
				SavePlayerStats(DatabaseManager.GetGameDatabase(), homeTeam);
				SavePlayerStats(DatabaseManager.GetGameDatabase(), awayTeam);
			}
			else
			{

			}
		}

		/// <summary>
		/// Walks every player returned for the team and persists their game stats one at a time.
		/// Players with nothing to record are skipped inside UpdatePlayerStats.
		/// </summary>
		private void SavePlayerStats(SQLiteDB db, TeamDataSimulation teamDataSimulation)
		{
			List<PlayerInformation> players = teamDataSimulation.GetRugbyTeam().GetPlayers();

			for(int i = 0; i < players.Count; ++ i)
			{
				UpdatePlayerStats(db, players[i]);
			}
		}

		private void UpdatePlayerStats(SQLiteDB db, PlayerInformation player)
		{
			// Reads this game's counts. Failures are derived as attempts minus successes because
			// the table stores attempts and successes, not misses.
			int tries =								player.GetGameStats().Tries;

			int converstionsSucceeded =				player.GetGameStats().Conversions;
			int conversionsFailed =					player.GetGameStats().ConversionAttempts - player.GetGameStats().Conversions;

			int penaltiesSucceeded =				player.GetGameStats().Penalties;
			int penaltiesFailed =					player.GetGameStats().PenaltyAttempts - player.GetGameStats().Penalties;

			int dropGoalsSucceeded =				player.GetGameStats().DropGoals;
			int dropGoalsFailed =					player.GetGameStats().DropGoalAttempts - player.GetGameStats().DropGoals;

			int redCards =							player.GetGameStats().RedCards;

			int yellowCards =						player.GetGameStats().YellowCards;

			// Only players with at least one nonzero count touch the database, which saves a read
			// and a write for everyone else.
			if((tries + converstionsSucceeded + conversionsFailed + penaltiesSucceeded + penaltiesFailed + dropGoalsSucceeded + dropGoalsFailed + redCards + yellowCards) > 0)
			{
					// The player id is formatted straight into the SQL text. The row, if present,
					// supplies career totals that are added to this game's numbers.
					string selectQuery = string.Format("SELECT * from player_stats WHERE playerid={0}", player.GetPlayerBio().ID.ToString());
					SQLiteQuery qr = selectQuery.ToSQL(db);
					
					// If no row comes back, the game numbers are used as they are. The statement
					// below is an UPDATE, so a player with no existing row gets nothing stored.
					if (qr.Step())
					{
						tries +=						qr.GetInteger("tries");

						converstionsSucceeded +=		qr.GetInteger("conversions_succeeded");
						// Stored misses are derived the same way before being added. Example: a
						// game with 2 of 3 conversions plus stored conversions 10 and
						// conversions_succeeded 7 gives succeeded 9 and failed 1 + 3 = 4, written
						// back as conversions 13.
						conversionsFailed +=			(qr.GetInteger("conversions") - qr.GetInteger("conversions_succeeded"));

						penaltiesSucceeded +=			qr.GetInteger("penalty_goals_succeeded");
						penaltiesFailed +=				(qr.GetInteger("penalty_goals") - qr.GetInteger("penalty_goals_succeeded"));

						dropGoalsSucceeded +=			qr.GetInteger("drop_goals_succeeded");
						dropGoalsFailed +=				(qr.GetInteger("drop_goals") - qr.GetInteger("drop_goals_succeeded"));

						redCards +=						qr.GetInteger("redcards");

						yellowCards +=					qr.GetInteger("yellowcards");
					}				
					// The read query is released before the update is prepared, so the two
					// statements don't overlap.
					qr.Release();

					// Attempts are written as succeeded plus failed, matching how they were split
					// above.
					string updateQuery = string.Format("UPDATE player_stats SET tries={0}, conversions_succeeded={1},conversions={2},penalty_goals_succeeded={3}, penalty_goals={4}, drop_goals_succeeded={5}, drop_goals={6}, redcards={7}, yellowcards={8} WHERE playerid={9};", tries, converstionsSucceeded,
					                                                   (converstionsSucceeded + conversionsFailed), penaltiesSucceeded, (penaltiesSucceeded + penaltiesFailed), dropGoalsSucceeded, (dropGoalsSucceeded + dropGoalsFailed), redCards, yellowCards, player.GetPlayerBio().ID.ToString());
		
					SQLiteQuery qrUpdate = updateQuery.ToSQL(db);
					qrUpdate.Step();
					qrUpdate.Release();
			}
		}

		/// <summary>
		/// Ends the completed game.
		/// </summary>
		/// <param name="rugbyFixture">Rugby fixture.</param>
		public void EndCompletedGame(GameData rugbyFixture)
		{
			// Needs the team objects left by SimulateGame; calling it before SimulateGame, or a
			// second time, fails on the null teams. The score uses the same 5/2/3/3 weights, and
			// shootout goals are not part of it.
			int homePoints = ((5 * homeTeam.GetTriesScored()) + (2 * homeTeam.GetConversions()) + (3 * homeTeam.GetPenaltyGoals()) + (3 * homeTeam.GetDropGoals()));
			int awayPoints = ((5 * awayTeam.GetTriesScored()) + (2 * awayTeam.GetConversions()) + (3 * awayTeam.GetPenaltyGoals()) + (3 * awayTeam.GetDropGoals()));

			rugbyFixture.SetHomeScore(homePoints);
			rugbyFixture.SetAwayScore(awayPoints);

			rugbyFixture.SetHomeTriesFor(homeTeam.GetTriesScored());
			rugbyFixture.SetAwayTriesFor(awayTeam.GetTriesScored());

			// Team data and the user-control flag are written back from the simulation objects
			// built in SimulateGame.
			rugbyFixture.SetHomeTeam(homeTeam.GetRugbyTeam().GetTeamData(), homeTeam.GetIsUserTeam());
			rugbyFixture.SetAwayTeam(awayTeam.GetRugbyTeam().GetTeamData(), awayTeam.GetIsUserTeam());

			// Shootout tallies are stored apart from the score and come from
			// ProcessPenaltyKickShootout when a shootout was played.
			rugbyFixture.SetHomePenaltyKicks(homeTeam.GetShootoutPenaltyKicks());
			rugbyFixture.SetAwayPenaltyKicks(awayTeam.GetShootoutPenaltyKicks());
			
			// Resetting the events, fixture and teams leaves the instance ready for the next
			// SimulateGame. Any generator called before then fails on the null fields.
			simEvents.Clear();

			currentFixture	= null;
			homeTeam		= null;
			awayTeam		= null;
		}

		/// <summary>
		/// Generates the tries scored.
		/// </summary>
		public void GenerateTriesScored(GameState state)
		{
			// Every rating is home minus away, or attack minus the opposing defence, so a positive
			// value favours the home side and the away adjustments use its negation.
			int homeAttackingRating			= homeTeam.GetRugbyTeam().GetTeamAttributes().Attacking - awayTeam.GetRugbyTeam().GetTeamAttributes().Defending;
			int awayAttackingRating			= awayTeam.GetRugbyTeam().GetTeamAttributes().Attacking - homeTeam.GetRugbyTeam().GetTeamAttributes().Defending;
			int homeScrummageRating			= homeTeam.GetRugbyTeam().GetTeamAttributes().Scrummaging - awayTeam.GetRugbyTeam().GetTeamAttributes().Scrummaging;
			int homeFlairRating				= homeTeam.GetRugbyTeam().GetTeamAttributes().Flair - awayTeam.GetRugbyTeam().GetTeamAttributes().Flair;
			int homeLooseRating				= homeTeam.GetRugbyTeam().GetTeamAttributes().Loose - awayTeam.GetRugbyTeam().GetTeamAttributes().Loose;
			int homeOverallRating			= homeTeam.GetRugbyTeam().GetTeamAttributes().Overall - awayTeam.GetRugbyTeam().GetTeamAttributes().Overall;
			int homeTechniqueRating			= homeTeam.GetRugbyTeam().GetTeamAttributes().Technique - awayTeam.GetRugbyTeam().GetTeamAttributes().Technique;

			// The base attempt count per side is -2..2, because Random.Range with ints excludes
			// the upper bound.
			int numberOfHomeTriesScored		= Random.Range(-2, 3);
			int numberOfAwayTriesScored		= Random.Range(-2, 3);

			// The tactic shifts both sides' counts, and tactics not listed add nothing. A BACK
			// tactic also raises the opponent's count, while FORWARD lowers it.
			switch(homeTeam.GetRugbyTeam().GetTeamStrategy().TeamTactic)
			{
				case E_DB_TACTICS.E_DB_TACTICS_BALANCED:
					numberOfHomeTriesScored	+= 2;
					break;
				case E_DB_TACTICS.E_DB_TACTICS_FORWARD:
					numberOfHomeTriesScored	+= 1;
					numberOfAwayTriesScored	-= 1;
					break;
				case E_DB_TACTICS.E_DB_TACTICS_BACK:
					numberOfHomeTriesScored	+= 3;
					numberOfAwayTriesScored	+= 1;
					break;
			}

			// The away tactic uses the same table with the roles swapped.
			switch(awayTeam.GetRugbyTeam().GetTeamStrategy().TeamTactic)
			{
				case E_DB_TACTICS.E_DB_TACTICS_BALANCED:
					numberOfAwayTriesScored	+= 2;
					break;
				case E_DB_TACTICS.E_DB_TACTICS_FORWARD:
					numberOfAwayTriesScored	+= 1;
					numberOfHomeTriesScored	-= 1;
					break;
				case E_DB_TACTICS.E_DB_TACTICS_BACK:
					numberOfAwayTriesScored	+= 3;
					numberOfHomeTriesScored += 1;
					break;
			}

			// Integer division truncates toward zero before the clamp. Attack adds -3..3: a rating
			// of 15 gives 25 / 10 = 2, while -25 gives -15 / 10 = -1. Scrum, flair and technique
			// add -1..1 each, and loose play adds -1..4 at one step per 5 points.
			numberOfHomeTriesScored	+= Mathf.Min(Mathf.Max(-3, (homeAttackingRating + 10) / 10), 3);
			numberOfAwayTriesScored	+= Mathf.Min(Mathf.Max(-3, (awayAttackingRating + 10) / 10), 3);

			numberOfHomeTriesScored	+= Mathf.Min(Mathf.Max(-1, homeScrummageRating / 10), 1);
			numberOfAwayTriesScored	+= Mathf.Min(Mathf.Max(-1, (homeScrummageRating * -1) / 10), 1);

			numberOfHomeTriesScored	+= Mathf.Min(Mathf.Max(-1, homeFlairRating / 10), 1);
			numberOfAwayTriesScored	+= Mathf.Min(Mathf.Max(-1, (homeFlairRating * -1) / 10), 1);

			numberOfHomeTriesScored	+= Mathf.Min(Mathf.Max(-1, homeTechniqueRating / 10), 1);
			numberOfAwayTriesScored	+= Mathf.Min(Mathf.Max(-1, (homeTechniqueRating * -1) / 10), 1);

			numberOfHomeTriesScored	+= Mathf.Min(Mathf.Max(-1, homeLooseRating / 5), 4);
			numberOfAwayTriesScored	+= Mathf.Min(Mathf.Max(-1, (homeLooseRating * -1) / 5), 4);

			// Each side gets at least one attempt, whatever the modifiers. Example: base 1, home
			// BALANCED +2, away FORWARD -1, attack 15 +2, scrum 12 +1, loose 8 +1 gives 6
			// attempts.
			if(numberOfHomeTriesScored < 1)
				numberOfHomeTriesScored = 1;

			if(numberOfAwayTriesScored < 1)
				numberOfAwayTriesScored = 1;

			
			int candidateEvent	= 0;

			// Per-attempt success is 50..90 in regulation and 10..20 in overtime. The roll is
			// 0..99 and succeeds when roll <= chance, so a chance of 70 passes on 71 of 100
			// values.
			int chanceToScore	= 70 + Mathf.Min(Mathf.Max(-20, homeOverallRating / 2), 20); 

				   if(state == GameState.OVERTIME)
					chanceToScore= 15 + Mathf.Min(Mathf.Max(-5, homeOverallRating / 8), 5); 

			int roll			= 0;

			// Each successful attempt records a try with code 1, the same code used to pick the
			// scorer. It raises the player's and the team's counts, then immediately attempts the
			// conversion for that side.
			for(int i = 0; i < numberOfHomeTriesScored; ++i)
			{
				roll = Random.Range(0,100);

				if(roll <= chanceToScore)
				{
					candidateEvent++;

					int playerId = homeTeam.GetPlayerIdForEvent(1);
					simEvents.Add(new RugbySimulationEvent(1, currentFixture.InstanceID , playerId, homeTeam.GetTeamId(), 0, true));

					homeTeam.GetPlayerFromId(playerId).GetGameStats().Tries++;
					homeTeam.TryScored();
					
					ProcessConversion(true, 0);
				}
			}


			int attackingEvent	= 0;

			// The away chance mirrors the home one by dividing the home overall difference by a
			// negative number. A home lead of 20 overall gives 70 - 10 = 60.
			int chanceToScore2	= 70 + Mathf.Min(Mathf.Max(-20, homeOverallRating / -2), 20); 
			
			if(state == GameState.OVERTIME)
				chanceToScore2	= 15 + Mathf.Min(Mathf.Max(-5, homeOverallRating / -8), 5); 

			for(int i = 0; i < numberOfAwayTriesScored; ++i)
			{
				roll = Random.Range(0,100);
				
				if(roll <= chanceToScore2)
				{
					attackingEvent++;
					
					int playerId = awayTeam.GetPlayerIdForEvent(1);
					simEvents.Add(new RugbySimulationEvent(1, currentFixture.InstanceID , playerId, awayTeam.GetTeamId(), 0, false));
					
					awayTeam.GetPlayerFromId(playerId).GetGameStats().Tries++;
					awayTeam.TryScored();

					ProcessConversion(false, 0);
				}
			}
		}

		/// <summary>
		/// Generates the injuries.
		/// </summary>
		public void GenerateInjuries(GameState state)
		{
			// Counts come from GetNumberOfEvents, whose result never falls below min + 1.
			// Regulation gives 1..3 injuries per side, overtime and sudden death exactly 1, and
			// any other state none.
			int numHomeInjuries		= 0;
			int numAwayInjuries		= 0;

			switch(state)
			{
				case GameState.REGULATION:
					numHomeInjuries	= GetNumberOfEvents(0, 3, 1, 1);
					numAwayInjuries	= GetNumberOfEvents(0, 3, 1, 1);
					break;
				case GameState.OVERTIME:
					numHomeInjuries	= GetNumberOfEvents(0, 1, 1, 1);
					numAwayInjuries	= GetNumberOfEvents(0, 1, 1, 1);
					break;
				case GameState.SUDDEN_DEATH:
					numHomeInjuries	= GetNumberOfEvents(0, 1, 1, 1);
					numAwayInjuries	= GetNumberOfEvents(0, 1, 1, 1);
					break;
				default:
					break;
			}


			for(int i = 0; i < numHomeInjuries; ++i)
			{
				// Each injury picks a player with code 9 and hands off to ProcessInjury with time
				// 0.
				int playerId = homeTeam.GetPlayerIdForEvent(9);
				ProcessInjury(true, playerId, 0);
			}


			for(int i = 0; i < numAwayInjuries; ++i)
			{
				int playerId = awayTeam.GetPlayerIdForEvent(9);
				ProcessInjury(false, playerId, 0);
			}
		}

		/// <summary>
		/// Processes the injury.
		/// </summary>
		public void ProcessInjury(bool isHomeTeam, int playerId, int time)
		{
			// The team object is updated before the event is logged. The last event argument is
			// true in the home branch and false in the away one.
			if(isHomeTeam)
			{
				homeTeam.UpdateForInjuredPlayer(playerId, time);
				simEvents.Add(new RugbySimulationEvent(9, currentFixture.InstanceID, playerId, homeTeam.GetTeamId(), 0, true));
			}
			else
			{
				awayTeam.UpdateForInjuredPlayer(playerId, time);
				simEvents.Add(new RugbySimulationEvent(9, currentFixture.InstanceID,playerId, awayTeam.GetTeamId(), 0, false));
			}
		}

		/// <summary>
		/// Generates the fouls.
		/// </summary>
		public void GenerateFouls(GameState state)
		{
			// Each side gets two separate draws. The first runs in regulation only and can produce
			// red cards; the second depends on the state and can produce yellow cards.
			int numHomeFouls	= 0;
			int numAwayFouls	= 0;

			if(state == GameState.REGULATION)
			{
				numHomeFouls	= GetNumberOfEvents(0, 100, 1, 1);
				numAwayFouls	= GetNumberOfEvents(0, 100, 1, 1);
			}
			
			// Both red thresholds are checked independently, so a draw of 100 gives two red cards
			// and 98 or 99 gives one. Draws run 1..100.
			if(numHomeFouls >= 100)
			{
				ProcessSuspension(true, true, 0);
			}
			
			if(numHomeFouls >= 98)
			{
				ProcessSuspension(true, true, 0);
			}
			
			if(numAwayFouls >= 100)
			{
				ProcessSuspension(false, true, 0);
			}
			
			if(numAwayFouls >= 98)
			{
				ProcessSuspension(false, true, 0);
			}

			// The counts are reset so that GOAL_KICKS, which matches no case, yields no yellow
			// cards.
			numHomeFouls	= 0;
			numAwayFouls	= 0;

			switch(state)
			{
				case GameState.REGULATION:
					numHomeFouls	= GetNumberOfEvents(0, 100, 1, 1);
					numAwayFouls	= GetNumberOfEvents(0, 100, 1, 1);
					break;
				case GameState.OVERTIME:
					numHomeFouls	= GetNumberOfEvents(0, 75, 1, 1);
					numAwayFouls	= GetNumberOfEvents(0, 75, 1, 1);
					break;
				case GameState.SUDDEN_DEATH:
					numHomeFouls	= GetNumberOfEvents(0, 45, 1, 1);
					numAwayFouls	= GetNumberOfEvents(0, 45, 1, 1);
					break;
				default:
					break;
			}

			// The yellow thresholds also stack: 98 or more gives three yellows, 78..97 gives two
			// and 40..77 gives one. Overtime draws reach only 75 and sudden death draws only 45,
			// so those phases give at most one yellow per side.
			if(numHomeFouls >= 98)
			{
				ProcessSuspension(true, false, 0);
			}
			
			if(numHomeFouls >= 78)
			{
				ProcessSuspension(true, false, 0);
			}
			
			if(numHomeFouls >= 40)
			{
				ProcessSuspension(true, false, 0);
			}
			
			if(numAwayFouls >= 98)
			{
				ProcessSuspension(false, false, 0);
			}
			
			if(numAwayFouls >= 78)
			{
				ProcessSuspension(false, false, 0);
			}
			
			if(numAwayFouls >= 40)
			{
				ProcessSuspension(false, false, 0);
			}
		}

		/// <summary>
		/// Processes the suspension.
		/// </summary>
		public void ProcessSuspension(bool isHomeTeam, bool isRed, int time)
		{
			// Red cards use code 11 and yellow cards code 10, both for picking the player and for
			// the event. The card is counted on the player's game stats, which UpdatePlayerStats
			// later saves, and on the team.
			if(isHomeTeam)
			{
				if(isRed)
				{
					int playerId = homeTeam.GetPlayerIdForEvent(11);
					simEvents.Add(new RugbySimulationEvent(11, currentFixture.InstanceID, playerId,  homeTeam.GetTeamId(), time, true));

					homeTeam.GetPlayerFromId(playerId).GetGameStats().RedCards++;
					homeTeam.RedCardAdded();
				}
				else
				{
					int playerId = homeTeam.GetPlayerIdForEvent(10);
					simEvents.Add(new RugbySimulationEvent(10, currentFixture.InstanceID, playerId,  homeTeam.GetTeamId(), time, true));
					
					homeTeam.GetPlayerFromId(playerId).GetGameStats().YellowCards++;
					homeTeam.YellowCardAdded();
				}
			}
			else
			{
				if(isRed)
				{
					int playerId = awayTeam.GetPlayerIdForEvent(11);
					simEvents.Add(new RugbySimulationEvent(11, currentFixture.InstanceID , playerId,  awayTeam.GetTeamId(), time, false));

					awayTeam.GetPlayerFromId(playerId).GetGameStats().RedCards++;
					awayTeam.RedCardAdded();
				}
				else
				{
					int playerId = awayTeam.GetPlayerIdForEvent(10);
					simEvents.Add(new RugbySimulationEvent(10, currentFixture.InstanceID , playerId,  awayTeam.GetTeamId(), time, false));

					awayTeam.GetPlayerFromId(playerId).GetGameStats().YellowCards++;
					awayTeam.YellowCardAdded();
				}
			}
		}

		/// <summary>
		/// Generates the substitutions.
		/// </summary>
		public void GenerateSubstitutions(GameState state)
		{

		}

		/// <summary>
		/// Processes the substitution.
		/// </summary>
		public void ProcessSubstitution(bool isHomeTeam, int playerIdOn, int playerIdOff, int time)
		{
			// Two events share the same time: code 8 for the player coming on, then code 7 for the
			// player going off. No stats or team counters change.
			if(isHomeTeam)
			{
				simEvents.Add(new RugbySimulationEvent(8, currentFixture.InstanceID, playerIdOn, homeTeam.GetTeamId(), time, true));
				simEvents.Add(new RugbySimulationEvent(7, currentFixture.InstanceID, playerIdOff, homeTeam.GetTeamId(), time, true));
			}
			else
			{
				simEvents.Add(new RugbySimulationEvent(8, currentFixture.InstanceID, playerIdOn, awayTeam.GetTeamId(), time, false));
				simEvents.Add(new RugbySimulationEvent(7, currentFixture.InstanceID, playerIdOff,awayTeam.GetTeamId(), time, false));
			}
		}

		/// <summary>
		/// Generates the drop goals.
		/// </summary>
		/// <param name="state">State.</param>
		public void GenerateDropGoals(GameState state)
		{
			// Drop goals start from zero instead of a random base. Ratings follow the same
			// home-minus-away convention as tries.
			int homeAttackingRating			= homeTeam.GetRugbyTeam().GetTeamAttributes().Attacking - awayTeam.GetRugbyTeam().GetTeamAttributes().Defending;
			int awayAttackingRating			= awayTeam.GetRugbyTeam().GetTeamAttributes().Attacking - homeTeam.GetRugbyTeam().GetTeamAttributes().Defending;
			int homeKickingRating			= homeTeam.GetRugbyTeam().GetTeamAttributes().Kicking - awayTeam.GetRugbyTeam().GetTeamAttributes().Kicking;
			int homeFlairRating				= homeTeam.GetRugbyTeam().GetTeamAttributes().Flair - awayTeam.GetRugbyTeam().GetTeamAttributes().Flair;
			int homeOverallRating			= homeTeam.GetRugbyTeam().GetTeamAttributes().Overall - awayTeam.GetRugbyTeam().GetTeamAttributes().Overall;
			int homeTechniqueRating			= homeTeam.GetRugbyTeam().GetTeamAttributes().Technique - awayTeam.GetRugbyTeam().GetTeamAttributes().Technique;
			int numberOfHomeDropGoals		= 0;
			int numberOfAwayDropGoals		= 0;

			// SAFE adds 0 or 1 to its own side and removes 0 or 1 from the other, each from a
			// separate draw. ADVENTUROUS always adds 1, and other options add nothing.
			switch(homeTeam.GetRugbyTeam().GetTeamStrategy().KickingTactic)
			{
				case E_DB_KICKING_OPTIONS.E_DB_KICKING_OPTIONS_SAFE:
					numberOfHomeDropGoals	+= Random.Range(0, 2);
					numberOfAwayDropGoals	-= Random.Range(0, 2);
					break;
				case E_DB_KICKING_OPTIONS.E_DB_KICKING_OPTIONS_ADVENTUROUS:
					numberOfHomeDropGoals	+= 1;
					numberOfAwayDropGoals	+= 0;
					break;
			}
			
			switch(awayTeam.GetRugbyTeam().GetTeamStrategy().KickingTactic)
			{
				case E_DB_KICKING_OPTIONS.E_DB_KICKING_OPTIONS_SAFE:
					numberOfAwayDropGoals	+= Random.Range(0, 2);
					numberOfHomeDropGoals	-= Random.Range(0, 2);
					break;
				case E_DB_KICKING_OPTIONS.E_DB_KICKING_OPTIONS_ADVENTUROUS:
					numberOfAwayDropGoals	+= 1;
					numberOfHomeDropGoals	+= 0;
					break;
			}

			// Four modifiers of -1..1 each, taken from truncated tenths; the away side uses the
			// negated differences.
			numberOfHomeDropGoals	+= Mathf.Min(Mathf.Max(-1, homeOverallRating / 10), 1);
			numberOfHomeDropGoals	+= Mathf.Min(Mathf.Max(-1, homeFlairRating / 10), 1);
			numberOfHomeDropGoals	+= Mathf.Min(Mathf.Max(-1, homeTechniqueRating / 10), 1);
			numberOfHomeDropGoals	+= Mathf.Min(Mathf.Max(-1, homeKickingRating / 10), 1);

			numberOfAwayDropGoals	+= Mathf.Min(Mathf.Max(-1, (homeOverallRating * -1) / 10), 1);
			numberOfAwayDropGoals	+= Mathf.Min(Mathf.Max(-1, (homeFlairRating * -1) / 10), 1);
			numberOfAwayDropGoals	+= Mathf.Min(Mathf.Max(-1, (homeTechniqueRating * -1) / 10), 1);
			numberOfAwayDropGoals	+= Mathf.Min(Mathf.Max(-1, (homeKickingRating * -1) / 10), 1);

			// Final attempt counts are clamped to 0..2, so unlike with tries a side may get no
			// drop goal attempt at all.
			if(numberOfHomeDropGoals < 0)
				numberOfHomeDropGoals = 0;
			if(numberOfHomeDropGoals > 2)
				numberOfHomeDropGoals = 2;

			if(numberOfAwayDropGoals < 0)
				numberOfAwayDropGoals = 0;
			if(numberOfAwayDropGoals > 2)
				numberOfAwayDropGoals = 2;

			// The team-level chance is 25..65 in regulation and 5..15 in overtime, driven by
			// attack against defence.
			int chanceToScore		= 45 + Mathf.Min(Mathf.Max(-20, homeAttackingRating / 2), 20);

			if(state == GameState.OVERTIME)
				chanceToScore		= 10 + Mathf.Min(Mathf.Max(-5, homeAttackingRating / 8), 5);
			
			int roll				= 0;
			int situation			= 0;

			// Each attempt passes two gates: the team roll against chanceToScore, then the chosen
			// kicker's draw against GoalKicking. Situations 1..3 use the wider 0..130 draw, which
			// makes the kick harder. The attempt is counted before the kick is resolved, and a
			// miss logs no event.
			for(int i = 0; i < numberOfHomeDropGoals; ++i)
			{
				roll			= Random.Range(0,101);
				situation		= Random.Range(1,11);

				if(roll <= chanceToScore)
				{
					int playerId = homeTeam.GetPlayerIdForEvent(6);
					
					int chanceForPlayerToScore = 0;
					
					if(situation < 4)
						chanceForPlayerToScore = Random.Range(0,131);
					else
						chanceForPlayerToScore = Random.Range(0,111);
					
					homeTeam.GetPlayerFromId(playerId).GetGameStats().DropGoalAttempts++;
					
					if(chanceForPlayerToScore <= homeTeam.GetPlayerFromId(playerId).GetPlayerAttributes().GoalKicking)
					{
						simEvents.Add(new RugbySimulationEvent(6, currentFixture.InstanceID, playerId, homeTeam.GetTeamId(), 0, true));

						homeTeam.GetPlayerFromId(playerId).GetGameStats().DropGoals++;
						homeTeam.DropGoalScored();
					}
				}
			}

			chanceToScore			= 45 + Mathf.Min(Mathf.Max(-20, awayAttackingRating / 2), 20);
			
			if(state == GameState.OVERTIME)
				chanceToScore		= 10 + Mathf.Min(Mathf.Max(-5, awayAttackingRating / 8), 5);
			
			// The away loop uses rolls of 0..99, situations 1..9 and kicker draws of 0..129 or
			// 0..109, each with its upper bound excluded.
			for(int i = 0; i < numberOfAwayDropGoals; ++i)
			{
				roll			= Random.Range(0,100);
				situation		= Random.Range(1,10);
				
				if(roll <= chanceToScore)
				{
					int playerId = awayTeam.GetPlayerIdForEvent(6);
					
					int chanceForPlayerToScore = 0;
					
					if(situation < 4)
						chanceForPlayerToScore = Random.Range(0,130);
					else
						chanceForPlayerToScore = Random.Range(0,110);
					
					awayTeam.GetPlayerFromId(playerId).GetGameStats().DropGoalAttempts++;
					
					if(chanceForPlayerToScore <= awayTeam.GetPlayerFromId(playerId).GetPlayerAttributes().GoalKicking)
					{
						simEvents.Add(new RugbySimulationEvent(6, currentFixture.InstanceID, playerId, awayTeam.GetTeamId(), 0, false));

						awayTeam.GetPlayerFromId(playerId).GetGameStats().DropGoals++;
						awayTeam.DropGoalScored();
					}
				}
			}
		}

		/// <summary>
		/// Generates the penalty kicks.
		/// </summary>
		public void GeneratePenaltyKicks(GameState state)
		{
			// Penalty counts depend on differences in aggression, discipline and temperament.
			// Higher home aggression lowers the home count and raises the away one, while
			// discipline and temperament work the other way.
			int homeKickingRating		= homeTeam.GetRugbyTeam().GetTeamAttributes().Kicking - awayTeam.GetRugbyTeam().GetTeamAttributes().Kicking;
			int homeAggressionRating	= homeTeam.GetAggressionRating() - awayTeam.GetAggressionRating();
			int homeDisciplineRating	= homeTeam.GetDisciplineRating() - awayTeam.GetDisciplineRating();
			int homeTempermentRating	= homeTeam.GetTempermentRating() - awayTeam.GetTempermentRating();

			int numPenaltiesForHome		= Random.Range(-2,3);
			int numPenaltiesForAway		= Random.Range(-2,3);

			numPenaltiesForHome			+= Mathf.Min(Mathf.Max(-1, (homeAggressionRating * -1)/ 10), 1);
			numPenaltiesForHome			+= Mathf.Min(Mathf.Max(-1, homeDisciplineRating / 10), 1);
			numPenaltiesForHome			+= Mathf.Min(Mathf.Max(-1, homeTempermentRating / 10), 1);

			numPenaltiesForAway			+= Mathf.Min(Mathf.Max(-1, homeAggressionRating / 10), 1);
			numPenaltiesForAway			+= Mathf.Min(Mathf.Max(-1, (homeDisciplineRating * -1) / 10), 1);
			numPenaltiesForAway			+= Mathf.Min(Mathf.Max(-1, (homeTempermentRating * -1) / 10), 1);

			// A base of -2..2 plus three modifiers of -1..1, floored at one attempt per side.
			if(numPenaltiesForHome < 1)
				numPenaltiesForHome = 1;

			if(numPenaltiesForAway < 1)
				numPenaltiesForAway = 1;

			// The chance is 50..90 in regulation and 10..20 in overtime, from the kicking
			// difference; the away side uses the negated difference.
			int chanceToScore			= 70 + Mathf.Min(Mathf.Max(-20, homeKickingRating / 2), 20);
			
			if(state == GameState.OVERTIME)
				chanceToScore			= 15 + Mathf.Min(Mathf.Max(-5, homeKickingRating / 8), 5);
			
			int roll					= 0;
			int situation				= 0;

			// Situations 1..3 draw the kicker's number from 0..114 instead of 0..99. A success
			// logs code 4 and counts the goal. Anything else logs code 5 as a miss, including a
			// player or stats lookup that returns null.
			for(int i = 0; i < numPenaltiesForHome; ++i)
			{
				roll			= Random.Range(0,100);
				situation		= Random.Range(1,10);
				
				if(roll <= chanceToScore)
				{
					int playerId = homeTeam.GetPlayerIdForEvent(4);
					
					int chanceForPlayerToScore = 0;
					
					if(situation < 4)
						chanceForPlayerToScore = Random.Range(0,115);
					else
						chanceForPlayerToScore = Random.Range(0,100);
					
					if(homeTeam != null)
					{
						if(homeTeam.GetPlayerFromId(playerId) != null && homeTeam.GetPlayerFromId(playerId).GetGameStats() != null)
						{
							homeTeam.GetPlayerFromId(playerId).GetGameStats().PenaltyAttempts++;
						}
						
						if((homeTeam.GetPlayerFromId(playerId) != null && homeTeam.GetPlayerFromId(playerId).GetGameStats() != null) &&
						   (chanceForPlayerToScore <= homeTeam.GetPlayerFromId(playerId).GetPlayerAttributes().GoalKicking))
						{
							simEvents.Add(new RugbySimulationEvent(4, currentFixture.InstanceID, playerId, homeTeam.GetTeamId(), 0, true));
							
							homeTeam.GetPlayerFromId(playerId).GetGameStats().Penalties++;
							homeTeam.PenaltyGoalScored();
						}
						else
						{
							simEvents.Add(new RugbySimulationEvent(5, currentFixture.InstanceID , playerId, homeTeam.GetTeamId(), 0, true));
						}
					}
				}
			}

			int chanceToScore2		= 70 + Mathf.Min(Mathf.Max(-20, homeKickingRating / -2), 20);
			
			if(state == GameState.OVERTIME)
				chanceToScore2		= 15 + Mathf.Min(Mathf.Max(-5, homeKickingRating / -8), 5);
			
			for(int i = 0; i < numPenaltiesForAway; ++i)
			{
				roll			= Random.Range(0,100);
				situation		= Random.Range(1,10);
				
				if(roll <= chanceToScore2)
				{
					int playerId = awayTeam.GetPlayerIdForEvent(4);
					
					int chanceForPlayerToScore = 0;
					
					if(situation < 4)
						chanceForPlayerToScore = Random.Range(0,115);
					else
						chanceForPlayerToScore = Random.Range(0,100);
					
					if(awayTeam != null)
					{
						if(awayTeam.GetPlayerFromId(playerId) != null && awayTeam.GetPlayerFromId(playerId).GetGameStats() != null)
						{
							awayTeam.GetPlayerFromId(playerId).GetGameStats().PenaltyAttempts++;
						}
						
						if((awayTeam.GetPlayerFromId(playerId) != null && awayTeam.GetPlayerFromId(playerId).GetGameStats() != null) &&
						   (chanceForPlayerToScore <= awayTeam.GetPlayerFromId(playerId).GetPlayerAttributes().GoalKicking))
						{
							simEvents.Add(new RugbySimulationEvent(4, currentFixture.InstanceID, playerId, awayTeam.GetTeamId(), 0, false));
							
							awayTeam.GetPlayerFromId(playerId).GetGameStats().Penalties++;
							awayTeam.PenaltyGoalScored();
						}
						else
						{
							simEvents.Add(new RugbySimulationEvent(5, currentFixture.InstanceID, playerId, awayTeam.GetTeamId(), 0, false));
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns a value from min + 1 to max. The draw covers (max - min + 1) × (minWeight +
		/// maxWeight) values and is folded by % (max - min). Example (0, 3, 1, 1): the draw is 0..7
		/// and the remainders run 0,1,2,0,1,2,0,1, so results 1 and 2 come up three times each and
		/// 3 twice. With (0, 1, 1, 1) the result is always 1. max must exceed min, or the modulo
		/// divides by zero.
		/// </summary>
		public int GetNumberOfEvents(int min, int max, int minWeight, int maxWeight)
		{
			int numberToBePulled		= Random.Range(0, ((max - min) + 1) * (minWeight + maxWeight));

			return ((numberToBePulled % (max - min)) + 1 + min);
		}

		/// <summary>
		/// Processes a conversion on a try for a given team.
		/// </summary>
		public void ProcessConversion(bool isHomeTeam, int time)
		{
			// The kicker comes from GetShortGoalKicker instead of GetPlayerIdForEvent. The 0..99
			// draw must be strictly below GoalKicking, so GoalKicking 70 converts on 70 of 100
			// values. The attempt is counted before the outcome; a success logs code 2 and adds to
			// the team's conversions, and a miss logs code 3.
			PlayerInformation playerConvert	= null;

			int playerConversionPercentage	= Random.Range(0, 100);

			if(isHomeTeam)
			{
				playerConvert	= homeTeam.GetShortGoalKicker();
				playerConvert.GetGameStats().ConversionAttempts++;

				if(playerConversionPercentage < playerConvert.GetPlayerAttributes().GoalKicking)
				{
					simEvents.Add(new RugbySimulationEvent(2, currentFixture.InstanceID, playerConvert.GetPlayerBio().ID, homeTeam.GetTeamId(), time, true));

					playerConvert.GetGameStats().Conversions++;
					homeTeam.ConversionScored();
				}
				else
				{
					simEvents.Add(new RugbySimulationEvent(3, currentFixture.InstanceID, playerConvert.GetPlayerBio().ID, homeTeam.GetTeamId(), time, true));
				}
			}
			else
			{
				playerConvert		= awayTeam.GetShortGoalKicker();
				playerConvert.GetGameStats().ConversionAttempts++;

				if(playerConversionPercentage < playerConvert.GetPlayerAttributes().GoalKicking)
				{
					simEvents.Add(new RugbySimulationEvent(2, currentFixture.InstanceID, playerConvert.GetPlayerBio().ID, awayTeam.GetTeamId(), time, false));	
					
					playerConvert.GetGameStats().Conversions++;
					awayTeam.ConversionScored();
				}
				else
				{
					simEvents.Add(new RugbySimulationEvent(3, currentFixture.InstanceID, playerConvert.GetPlayerBio().ID, awayTeam.GetTeamId(), time, false));
				}
			}
		}

		/// <summary>
		/// Processes the sudden death.
		/// </summary>
		public bool ProcessSuddenDeath()
		{
			// Keeps drawing single scoring chances until one succeeds, with no cap on rounds. The
			// scores were level on entry, so the first score decides the game. The loop exits only
			// on success, so when the method returns the value is true.
			bool foundWinner	= false;

			while(!foundWinner)
			{
				foundWinner		= ProcessSuddenDeathScoringChance();
			}

			return foundWinner;
		}

		/// <summary>
		/// Processes the sudden death scoring chance.
		/// </summary>
		public bool ProcessSuddenDeathScoringChance()
		{
			bool foundWinner		= false;
			
			// The draw is 0..9. Cases 0..4 are home chances and 5..9 are away chances. Only a
			// success ends sudden death, and a try here is not followed by a conversion.
			int chance				= Random.Range(0,10);

			// Each case picks a kick type or a try for one side: 0/5 a drop goal against a 0..119
			// draw, 1/6 a drop goal against 0..139, 2/7 a penalty against 0..129, 3/8 a penalty
			// against 0..114, and 4/9 a try. A kick succeeds when the draw is at most GoalKicking,
			// so GoalKicking 80 against 0..119 succeeds on 81 of 120 values.
			switch(chance)
			{
				case 0:
		{
					int playerId			= homeTeam.GetPlayerIdForEvent(6);
					int chanceForPlayerToScore = Random.Range(0,120);
					
					homeTeam.GetPlayerFromId(playerId).GetGameStats().DropGoalAttempts++;
					
					if(chanceForPlayerToScore <= homeTeam.GetPlayerFromId(playerId).GetPlayerAttributes().GoalKicking)
					{
						simEvents.Add(new RugbySimulationEvent(6, currentFixture.InstanceID, playerId, homeTeam.GetTeamId(), 0, true));
						
						homeTeam.GetPlayerFromId(playerId).GetGameStats().DropGoals++;
						homeTeam.DropGoalScored();
						
						foundWinner					= true;
					}
	}
					break;
				case 1:
		{
					int	playerId			= homeTeam.GetPlayerIdForEvent(6);
					int chanceForPlayerToScore2	= Random.Range(0,140);
					
					homeTeam.GetPlayerFromId(playerId).GetGameStats().DropGoalAttempts++;

					if(chanceForPlayerToScore2 <= homeTeam.GetPlayerFromId(playerId).GetPlayerAttributes().GoalKicking)
					{
						simEvents.Add(new RugbySimulationEvent(6, currentFixture.InstanceID,playerId, homeTeam.GetTeamId(), 0, true));
						
						homeTeam.GetPlayerFromId(playerId).GetGameStats().DropGoals++;
						homeTeam.DropGoalScored();
						
						foundWinner					= true;
					}
		}
					break;
				case 2:
		{
					int playerId			= homeTeam.GetPlayerIdForEvent(4);
					int chanceForPlayerToScore = Random.Range(0,130);

					homeTeam.GetPlayerFromId(playerId).GetGameStats().PenaltyAttempts++;

					if(chanceForPlayerToScore <= homeTeam.GetPlayerFromId(playerId).GetPlayerAttributes().GoalKicking)
					{
						simEvents.Add(new RugbySimulationEvent(4, currentFixture.InstanceID, playerId, homeTeam.GetTeamId(), 0, true));
						
						homeTeam.GetPlayerFromId(playerId).GetGameStats().Penalties++;
						homeTeam.PenaltyGoalScored();
						
						foundWinner					= true;
					}
					else
					{
						// Missed penalties log code 5, while missed drop goals log nothing, as in
						// regulation.
						simEvents.Add(new RugbySimulationEvent(5, currentFixture.InstanceID, playerId , homeTeam.GetTeamId(), 0, true));
					}
		}
					break;
				case 3:
		{
					int playerId			= homeTeam.GetPlayerIdForEvent(4);
					int chanceForPlayerToScore2 = Random.Range(0,115);

					homeTeam.GetPlayerFromId(playerId).GetGameStats().PenaltyAttempts++;
					
					if(chanceForPlayerToScore2 <= homeTeam.GetPlayerFromId(playerId).GetPlayerAttributes().GoalKicking)
					{
						simEvents.Add(new RugbySimulationEvent(4, currentFixture.InstanceID, playerId, homeTeam.GetTeamId(), 0, true));
						
						homeTeam.GetPlayerFromId(playerId).GetGameStats().Penalties++;
						homeTeam.PenaltyGoalScored();
						
						foundWinner					= true;
					}
					else
					{
						simEvents.Add(new RugbySimulationEvent(5, currentFixture.InstanceID, playerId, homeTeam.GetTeamId(), 0, true));
					}
		}
					break;
				case 4:
		{
					// The try case uses the regulation chance of 50..90 even in sudden death.
					int homeOverallRating							= homeTeam.GetRugbyTeam().GetTeamAttributes().Overall - awayTeam.GetRugbyTeam().GetTeamAttributes().Overall;

					int chanceToScore								= 70 + Mathf.Min(Mathf.Max(-20, homeOverallRating / 2), 20);
					int chanceForPlayerToScore4						= Random.Range(0,100);
					
					if(chanceForPlayerToScore4 <= chanceToScore)
					{
						int playerId = homeTeam.GetPlayerIdForEvent(1);
						simEvents.Add(new RugbySimulationEvent(1, currentFixture.InstanceID, playerId, homeTeam.GetTeamId(), 0, true));
						
						homeTeam.GetPlayerFromId(playerId).GetGameStats().Tries++;
						homeTeam.TryScored();
						
						foundWinner					= true;
					}
		}
					break;
				case 5:
		{
					int awayPlayerId		= awayTeam.GetPlayerIdForEvent(6);
					int chanceForPlayerToScore	= Random.Range(0,120);

					awayTeam.GetPlayerFromId(awayPlayerId).GetGameStats().DropGoalAttempts++;
					
					if(chanceForPlayerToScore <= awayTeam.GetPlayerFromId(awayPlayerId).GetPlayerAttributes().GoalKicking)
					{
						simEvents.Add(new RugbySimulationEvent(6, currentFixture.InstanceID, awayPlayerId, awayTeam.GetTeamId(), 0, true));
						
						awayTeam.GetPlayerFromId(awayPlayerId).GetGameStats().DropGoals++;
						awayTeam.DropGoalScored();
						
						foundWinner					= true;
					}
		}
					break;
				case 6:
		{
					int playerId			= awayTeam.GetPlayerIdForEvent(6);
					int chanceForPlayerToScore2 = Random.Range(0,140);

					awayTeam.GetPlayerFromId(playerId).GetGameStats().DropGoalAttempts++;

					if(chanceForPlayerToScore2 <= awayTeam.GetPlayerFromId(playerId).GetPlayerAttributes().GoalKicking)
					{
						simEvents.Add(new RugbySimulationEvent(6, currentFixture.InstanceID, playerId, awayTeam.GetTeamId(), 0, true));
						
						awayTeam.GetPlayerFromId(playerId).GetGameStats().DropGoals++;
						awayTeam.DropGoalScored();
						
						foundWinner					= true;
					}
		}
					break;
				case 7:
		{
					int awayPlayerId		= awayTeam.GetPlayerIdForEvent(4);
					int chanceForPlayerToScore	= Random.Range(0,130);

					awayTeam.GetPlayerFromId(awayPlayerId).GetGameStats().PenaltyAttempts++;
					
					if(chanceForPlayerToScore <= awayTeam.GetPlayerFromId(awayPlayerId).GetPlayerAttributes().GoalKicking)
					{
						simEvents.Add(new RugbySimulationEvent(4, currentFixture.InstanceID, awayPlayerId, awayTeam.GetTeamId(), 0 , true));
						
						awayTeam.GetPlayerFromId(awayPlayerId).GetGameStats().Penalties++;
						awayTeam.PenaltyGoalScored();

						foundWinner					= true;
					}
					else
					{
						simEvents.Add(new RugbySimulationEvent(5, currentFixture.InstanceID, awayPlayerId, awayTeam.GetTeamId(), 0, true));
					}
		}
					break;
				case 8:
		{
					int playerId			= awayTeam.GetPlayerIdForEvent(4);
					int chanceForPlayerToScore2 = Random.Range(0,115);

					// This case counts the attempt only when the team, player and stats lookups
					// are non-null.
					if(awayTeam != null && awayTeam.GetPlayerFromId(playerId) != null && awayTeam.GetPlayerFromId(playerId).GetGameStats() != null)
					{
						awayTeam.GetPlayerFromId(playerId).GetGameStats().PenaltyAttempts++;
					}
					else
					{
					}

					if(chanceForPlayerToScore2 <= awayTeam.GetPlayerFromId(playerId).GetPlayerAttributes().GoalKicking)
					{
						simEvents.Add(new RugbySimulationEvent(4, currentFixture.InstanceID, playerId, awayTeam.GetTeamId(), 0, true));
						
						awayTeam.GetPlayerFromId(playerId).GetGameStats().Penalties++;
						awayTeam.PenaltyGoalScored();
						
						foundWinner					= true;
					}
					else
					{
						simEvents.Add(new RugbySimulationEvent(5, currentFixture.InstanceID, playerId, awayTeam.GetTeamId(), 0, true));
					}
		}
					break;
				case 9:
		{
					// Holds home overall minus away overall; dividing by -2 turns it into the away
					// edge. Home 70 and away 60 overall give 10 / -2 = -5, for a chance of 65.
					int awayOverallRating							= homeTeam.GetRugbyTeam().GetTeamAttributes().Overall - awayTeam.GetRugbyTeam().GetTeamAttributes().Overall;

					int chanceToScore2								= 70 + Mathf.Min(Mathf.Max(-20, awayOverallRating / -2), 20);
					int chanceForPlayerToScore4						= Random.Range(0,100);
					
					if(chanceForPlayerToScore4 <= chanceToScore2)
					{
						int playerId = awayTeam.GetPlayerIdForEvent(1);
						simEvents.Add(new RugbySimulationEvent(1, currentFixture.InstanceID, playerId, awayTeam.GetTeamId(), 0, true));
						
						awayTeam.GetPlayerFromId(playerId).GetGameStats().Tries++;
						awayTeam.TryScored();

						foundWinner					= true;
					}
		}
					break;
				default:
					break;
			}

			return foundWinner;
		}

		/// <summary>
		/// Processes the penalty kick shootout.
		/// </summary>
		public void ProcessPenaltyKickShootout()
		{
			// Kicker id arrays of size 15 are filled by each team; only the first five entries are
			// used below.
			int[] homeTeamPenaltyKickers			= new int[15];
			int[] awayTeamPenaltyKickers			= new int[15];

			homeTeam.FillPenaltyKickers(homeTeamPenaltyKickers);
			awayTeam.FillPenaltyKickers(awayTeamPenaltyKickers);

			int pointsHome							= 0;
			int pointsAway							= 0;

			for(int i = 0; i < 5; ++i)
			{
				// The best-of-five stops early once a side leads by more than the 5 - i rounds
				// left. Example: 3–0 at the start of round i = 3 exceeds 2, so the loop ends. In
				// each round home kicks first, then away, both drawing 0..114 against the kicker's
				// GoalKicking.
				if((pointsHome - pointsAway) > (5-i))
					break;

				if((pointsAway - pointsHome) > (5-i))
					break;

				int homeChanceToScore				= Random.Range(0,115);
				
				if(homeChanceToScore <= homeTeam.GetPlayerFromId(homeTeamPenaltyKickers[i]).GetPlayerAttributes().GoalKicking)
				{
					pointsHome++;
				}

				int awayChanceToScore				= Random.Range(0,115);

				if(awayChanceToScore <= awayTeam.GetPlayerFromId(awayTeamPenaltyKickers[i]).GetPlayerAttributes().GoalKicking)
				{
					pointsAway++;
				}
			}

			int counter								= 0;

			// If the shootout is level after five rounds, paired rounds continue until one leaves
			// the totals unequal. The counter reset reuses kickers 1 to 5 in turn, and there is no
			// round limit.
			while(pointsHome == pointsAway)
			{
				if(counter >= 5)
					counter = 0;

				int homeChanceToScore2				= Random.Range(0,115);
				
				if(homeChanceToScore2 <= homeTeam.GetPlayerFromId(homeTeamPenaltyKickers[counter]).GetPlayerAttributes().GoalKicking)
				{
					pointsHome++;
				}
				
				int awayChanceToScore2				= Random.Range(0,115);

				if(awayChanceToScore2 <= awayTeam.GetPlayerFromId(awayTeamPenaltyKickers[counter]).GetPlayerAttributes().GoalKicking)
				{
					pointsAway++;
				}

				counter++;
			}

			// Shootout goals are stored apart from the match counters, so they never enter the
			// 5/2/3/3 points; EndCompletedGame copies them to the fixture.
			homeTeam.SetShootoutPenaltyKicks(pointsHome);
			awayTeam.SetShootoutPenaltyKicks(pointsAway);
		}
	}
}
