using PELRILOR.Rugby.Gameplay;
using PELRILOR.Rugby.Menu;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
	public class RunLogic
	{
		private Player player;

		public RunLogic( Player player )
		{
			this.player = player;
		}

		public Player Player { get { return player; } }

		public void OnDestroy()
		{
			player = null;
		}

		public bool HasClearViewAtGoal()
		{
			Vector3 goalDirectionNormalized = new Vector3( 0, 0, Player.TargetGoalDirection );
			for ( int i = 0; i < Player.Team.OtherTeam.Players.Length; i++ )
			{
				Player defender = Player.Team.OtherTeam.Players[ i ];
				bool isCloserToGoal = defender.Position.z * Player.TargetGoalDirection > Player.Position.z * Player.TargetGoalDirection;
				if ( isCloserToGoal )
				{
					float distance = ( Player.Position - defender.Position ).magnitude;
					Vector3 playerToDefenderNormalized = ( defender.Position - Player.Position ).normalized;
					float dot = Vector3.Dot( goalDirectionNormalized, playerToDefenderNormalized );

					bool hasIntercept = ( distance < 13.0f );
					if ( hasIntercept )
					{
						// A defender blocks only when it is goal-side of the carrier, under 13
						// units away, and within 60 degrees of straight goalward (dot above 0.5).
						bool isReallyClosestAngle = ( dot <= 1.0f && dot > 0.5f ) || ( dot >= -1.0f && dot < -0.5f );
						if ( isReallyClosestAngle )
						{
							return false;
						}
					}
				}
			}

			return true;
		}
		public bool IsGapAvailable( ref Defense.Gap gapInfo )
		{
			// find a big gap to run to
			float leftMostX = Player.Position.x + RunTunables.GetInstance().GetDifficultyTunables().GapCheckZoneXMin * Player.TargetGoalDirection;
			float rightMostX = Player.Position.x + RunTunables.GetInstance().GetDifficultyTunables().GapCheckZoneXMax * Player.TargetGoalDirection;
			float leftMostZ = Player.Position.z + RunTunables.GetInstance().GetDifficultyTunables().GapCheckZoneZMin * Player.TargetGoalDirection;
			float rightMostZ = Player.Position.z + RunTunables.GetInstance().GetDifficultyTunables().GapCheckZoneZMax * Player.TargetGoalDirection;

			// The offsets are scaled by TargetGoalDirection, so the bounds are swapped back into
			// min, max order. Only X is clamped to ±30.82.
			if ( leftMostX > rightMostX )
			{
				float temp = leftMostX;
				leftMostX = rightMostX;
				rightMostX = temp;
			}

			if ( leftMostZ > rightMostZ )
			{
				float temp = leftMostZ;
				leftMostZ = rightMostZ;
				rightMostZ = temp;
			}

			if ( leftMostX < -30.82f )
			{
				leftMostX = -30.82f;
			}

			if ( rightMostX > 30.82f )
			{
				rightMostX = 30.82f;
			}

			bool foundGap = false;
			float smallestGapAdjustment = -1.0f;

			// Vector3.down marks that no teammate is leaving a ruck, maul or scrum. The first
			// leaver found is used.
			Vector3 myOpenDirectionVector = Vector3.down;
			for ( int i = 0; i < Player.Team.Players.Length; i++ )
			{
				if ( Player.Team.Players[ i ].RuckLogic.IsLeavingRuck
					|| Player.Team.Players[ i ].MaulLogic.IsLeavingMaul
					|| Player.Team.Players[ i ].ScrumLogic.IsLeavingScrum
					)
				{
					myOpenDirectionVector = Player.Team.Players[ i ].Position;
					break;
				}
			}

			for ( int i = 0; i < Player.Team.OtherTeam.Defense.Gaps.Count; i++ )
			{
				Defense.Gap gap = Player.Team.OtherTeam.Defense.Gaps[ i ];

				// only allow you to pick a gap you're really close to going through since this
				// algorithm was checked in during the final week so there's a LOT of scripting
				// to make sure this ai always shines
				if ( gap.MidPointOfGapX < leftMostX || gap.MidPointOfGapX > rightMostX || gap.MidPointOfGapZ < leftMostZ || gap.MidPointOfGapZ > rightMostZ )
				{
					continue; // very far away
				}

				// in the case of open ruck or open maul, purposely dont pick gaps
				// that are on either (X) side of the opening leaver
				if ( myOpenDirectionVector != Vector3.down )
				{
					float openingRuckDir = myOpenDirectionVector.x - gap.MidPointOfGapX;
					float meToOpenerDir = Player.Position.x - myOpenDirectionVector.x;

					// dont go through the hole the ruck just opened
					if ( ( openingRuckDir > 0 && meToOpenerDir > 0 ) || ( openingRuckDir < 0 && meToOpenerDir < 0 ) )
					{
						continue;
					}
				}

				float gapXDistance = Mathf.Abs( Player.Position.x - gap.MidPointOfGapX );
				// Keeps the gap nearest in x. Ties keep the earlier gap, and gapInfo is left
				// untouched when no gap qualifies.
				if ( smallestGapAdjustment < 0.0f || gapXDistance < smallestGapAdjustment )
				{
					gapInfo = gap;
					smallestGapAdjustment = gapXDistance;
					foundGap = true;
				}
			}

			return foundGap;
		}

		/// <summary>
		/// As IsGapAvailable(ref Defense.Gap), giving the gap's midpoint on the ground and its
		/// width.
		/// </summary>
		public bool IsGapAvailable( ref Vector3 gapPosition, ref float gapSize )
		{
			Defense.Gap gap = new Defense.Gap();
			if ( !IsGapAvailable( ref gap ) )
			{
				return false;
			}
			gapPosition = new Vector3( gap.MidPointOfGapX, 0.0f, gap.MidPointOfGapZ );
			gapSize = gap.SizeOfGap;
			return true;
		}

		public bool IsOnBreakaway( float minOpponentDistance )
		{
			Vector3 playerPosition = Player.Position;
			float minOpponentDistanceSqr = minOpponentDistance * minOpponentDistance;

			bool hasOpponentInFront = false;
			for ( int i = 0; i < Team.NumPlayers; ++i )
			{
				Player opponent = Player.Team.OtherTeam.GetPlayerByIndex( i );
				if ( opponent.CurrentRole == PlayerRole.FullBack )
				{
					// doesn't matter if there is a full back in front of the player
					continue;
				}

				// Any non-fullback within range counts, whatever its direction. Squared distances
				// avoid a square root.
				if ( ( playerPosition.DistXZSqr( opponent.Position ) < minOpponentDistanceSqr ) )
				{
					hasOpponentInFront = true;
				}
			}

			bool isPastGainLine = Player.IsPastGainLine( DefensiveTunables.GetInstance().MinDistancePastGainLineForBreakaway );

			return ( !hasOpponentInFront &&
				 Player.MovementLogic.TotalSpeed > DefensiveTunables.GetInstance().MinSpeedForBreakaway &&
				 isPastGainLine
			   );
		}

		// sort of different as this means that the player is on the open field, 
		// not under any defensive pressure, and is pushing towards the goal line
		// (hence using move speed instead of total speed)
		public bool IsOnBreakawayNoEnemyInFront( float opponentDistanceToConsider, float corridorSize, float angleInFrontInDegrees )
		{
			Vector3 playerPosition = Player.Position;
			Vector3 moveVector = Player.MovementLogic.MoveVector;
			float opponentDistanceToConsiderSqr = opponentDistanceToConsider * opponentDistanceToConsider;

			bool hasOpponentAhead = false; // dont run if an opponent is ahead in your move direction, just keep going on the other side rather than risk tackle
			bool hasOpponentInPath = false;

			for ( int i = 0; i < Team.NumPlayers; ++i )
			{
				Player opponent = Player.Team.OtherTeam.GetPlayerByIndex( i );
				if ( opponent.CurrentRole == PlayerRole.FullBack )
				{
					// doesn't matter if there is a full back in front of the player
					continue;
				}

				if ( playerPosition.DistXZSqr( opponent.Position ) < opponentDistanceToConsiderSqr )
				{
					Vector3 opponentVectorFromMe = ( opponent.Position - playerPosition );
					float angle = Vector3.Angle( moveVector, opponentVectorFromMe );
					if ( angle < angleInFrontInDegrees )
					{
						hasOpponentAhead = true;
					}
				}

				// Being in the path needs only the x corridor and being goal-side, at any
				// distance. It is ignored once the carrier is past the gain line.
				if ( Mathf.Abs( (opponent.Position.x - playerPosition.x) ) < corridorSize )
				{
					if ( opponent.Position.z * Player.TargetGoalDirection > playerPosition.z * Player.TargetGoalDirection )
					{
						hasOpponentInPath = true;
					}
				}
			}

			bool isPastGainLine = Player.IsPastGainLine(
				DefensiveTunables.GetInstance().MinDistancePastGainLineForOpenBreakaway );

			bool hasClearPath = !hasOpponentInPath || isPastGainLine;

			// Mathf.Sign returns 1 for zero, so a zero z move passes only when TargetGoalDirection
			// is 1.
			return ( !hasOpponentAhead && 
				Mathf.Sign( moveVector.z ) == Player.TargetGoalDirection &&
				hasClearPath
			   );
		}
	}
}
