/*
 * Holds inspector-tuned weight tables and returns the one that fits a situation. GetTactic picks a
 * TacticsFormationTunables by field zone and formation type. GetDropGoalChoice and
 * GetKickForTouchChoice first turn a match time into one of four bands through GetMatchTime, then
 * pick that band's table for the zone. Nothing is written at runtime; every getter only reads the
 * serialized fields.
 */
using UnityEngine;

using PELRILOR.Rugby.Gameplay;

namespace PELRILOR.Rugby {
	public class AttackTacticChoiceTunables : MonoBehaviour {
		[SerializeField]
		public TacticsFieldPositionTunables FormationOpponent22;

		[SerializeField]
		public TacticsFieldPositionTunables FormationOpponentHalf;

		[SerializeField]
		public TacticsFieldPositionTunables FormationOwnHalf;

		[SerializeField]
		public TacticsFieldPositionTunables FormationOwn22;

		[SerializeField]
		public DropGoalFieldPositionTunables DropGoalOpponent22;

		[SerializeField]
		public DropGoalFieldPositionTunables DropGoalOpponentHalf;

		[SerializeField]
		public KickForTouchFieldPositionTunables KickForTouchOpponent22;

		[SerializeField]
		public KickForTouchFieldPositionTunables KickForTouchOpponentHalf;

		[SerializeField]
		public KickForTouchFieldPositionTunables KickForTouchOwn22;

		[SerializeField]
		public KickForTouchFieldPositionTunables KickForTouchOwnHalf;

		[SerializeField]
		public float MatchTimeMedium = 30.0f;

		[SerializeField]
		public float MatchTimeLate = 60.0f;

		/// <summary>
		/// Times strictly above this count as Added, so with the default 80 a time of exactly 80 is
		/// still Late. BehaviourDecisionTunables has thresholds with the same names and defaults
		/// for each difficulty, but this class reads only its own three.
		/// </summary>
		[SerializeField]
		public float MatchTimeAdded = 80.0f;

		/// <summary>
		/// Two-level lookup: the outer switch picks the zone's table group and the inner switch
		/// picks RuckMaul, Scrum or Lineout, with rucks and mauls sharing one set. The serialized
		/// instance itself is returned, so any change a caller makes to it alters the tuning for
		/// every later call.
		/// </summary>
		public TacticsFormationTunables GetTactic(Team.FieldPosition position, FormationType formation) {
			switch (position) {
				case Team.FieldPosition.Opponent22: {
					switch (formation) {
						case FormationType.Ruck:
						case FormationType.Maul: {
							return FormationOpponent22.RuckMaul;
						}
						case FormationType.Scrum: {
							return FormationOpponent22.Scrum;
						}
						case FormationType.Lineout: {
							return FormationOpponent22.Lineout;
						}
						// Any formation type other than Ruck, Maul, Scrum and Lineout falls back
						// to the zone's RuckMaul weights.
						default: {
							return FormationOpponent22.RuckMaul;
						}
					}
				}
				case Team.FieldPosition.OpponentHalf: {
					switch (formation) {
						case FormationType.Ruck:
						case FormationType.Maul: {
							return FormationOpponentHalf.RuckMaul;
						}
						case FormationType.Scrum: {
							return FormationOpponentHalf.Scrum;
						}
						case FormationType.Lineout: {
							return FormationOpponentHalf.Lineout;
						}
						default: {
							return FormationOpponentHalf.RuckMaul;
						}
					}
				}
				case Team.FieldPosition.OwnHalf: {
					switch (formation) {
						case FormationType.Ruck:
						case FormationType.Maul: {
							return FormationOwnHalf.RuckMaul;
						}
						case FormationType.Scrum: {
							return FormationOwnHalf.Scrum;
						}
						case FormationType.Lineout: {
							return FormationOwnHalf.Lineout;
						}
						default: {
							return FormationOwnHalf.RuckMaul;
						}
					}
				}
				case Team.FieldPosition.Own22: {
					switch (formation) {
						case FormationType.Ruck:
						case FormationType.Maul: {
							return FormationOwn22.RuckMaul;
						}
						case FormationType.Scrum: {
							return FormationOwn22.Scrum;
						}
						case FormationType.Lineout: {
							return FormationOwn22.Lineout;
						}
						default: {
							return FormationOwn22.RuckMaul;
						}
					}
				}
			}

			// Reached only for a position outside the four zones above; the own-half ruck and maul
			// weights are returned then.
			return FormationOwnHalf.RuckMaul;
		}

		/// <summary>
		/// Only the two opponent zones have drop goal tables. Example with default thresholds:
		/// OpponentHalf at time 70 gives band Late and returns DropGoalOpponentHalf.TimeLate.
		/// </summary>
		public DropGoalChoiceTunables GetDropGoalChoice(Team.FieldPosition position, float time) {
			MatchTime SelectedMatchTime = GetMatchTime(time);

			switch (position) {
				case Team.FieldPosition.Opponent22: {
					switch (SelectedMatchTime) {
						case MatchTime.Early: {
							return DropGoalOpponent22.TimeEarly;
						}
						case MatchTime.Medium: {
							return DropGoalOpponent22.TimeMedium;
						}
						case MatchTime.Late: {
							return DropGoalOpponent22.TimeLate;
						}
						case MatchTime.Added: {
							return DropGoalOpponent22.TimeAdded;
						}
						// Not reached for the four declared MatchTime values, since each has its
						// own case.
						default: {
							return DropGoalOpponent22.TimeLate;
						}
					}
				}
				case Team.FieldPosition.OpponentHalf: {
					switch (SelectedMatchTime) {
						case MatchTime.Early: {
							return DropGoalOpponentHalf.TimeEarly;
						}
						case MatchTime.Medium: {
							return DropGoalOpponentHalf.TimeMedium;
						}
						case MatchTime.Late: {
							return DropGoalOpponentHalf.TimeLate;
						}
						case MatchTime.Added: {
							return DropGoalOpponentHalf.TimeAdded;
						}
						default: {
							return DropGoalOpponentHalf.TimeLate;
						}
					}
				}
			}

			// Every position other than Opponent22 and OpponentHalf ends here, Own22 and OwnHalf
			// included.
			return DropGoalOpponent22.TimeLate;
		}

		/// <summary>
		/// Works like GetDropGoalChoice, but all four zones have tables. Example: Own22 at time 85
		/// with default thresholds maps to Added and returns KickForTouchOwn22.TimeAdded.
		/// </summary>
		public KickForTouchChoiceTunables GetKickForTouchChoice(Team.FieldPosition position, float time) {
			MatchTime SelectedMatchTime = GetMatchTime(time);

			switch (position) {
				case Team.FieldPosition.Opponent22: {
					switch (SelectedMatchTime) {
						case MatchTime.Early: {
							return KickForTouchOpponent22.TimeEarly;
						}
						case MatchTime.Medium: {
							return KickForTouchOpponent22.TimeMedium;
						}
						case MatchTime.Late: {
							return KickForTouchOpponent22.TimeLate;
						}
						case MatchTime.Added: {
							return KickForTouchOpponent22.TimeAdded;
						}
						default: {
							return KickForTouchOpponent22.TimeLate;
						}
					}
				}
				case Team.FieldPosition.OpponentHalf: {
					switch (SelectedMatchTime) {
						case MatchTime.Early: {
							return KickForTouchOpponentHalf.TimeEarly;
						}
						case MatchTime.Medium: {
							return KickForTouchOpponentHalf.TimeMedium;
						}
						case MatchTime.Late: {
							return KickForTouchOpponentHalf.TimeLate;
						}
						case MatchTime.Added: {
							return KickForTouchOpponentHalf.TimeAdded;
						}
						default: {
							return KickForTouchOpponentHalf.TimeLate;
						}
					}
				}
				case Team.FieldPosition.Own22: {
					switch (SelectedMatchTime) {
						case MatchTime.Early: {
							return KickForTouchOwn22.TimeEarly;
						}
						case MatchTime.Medium: {
							return KickForTouchOwn22.TimeMedium;
						}
						case MatchTime.Late: {
							return KickForTouchOwn22.TimeLate;
						}
						case MatchTime.Added: {
							return KickForTouchOwn22.TimeAdded;
						}
						default: {
							return KickForTouchOwn22.TimeLate;
						}
					}
				}
				case Team.FieldPosition.OwnHalf: {
					switch (SelectedMatchTime) {
						case MatchTime.Early: {
							return KickForTouchOwnHalf.TimeEarly;
						}
						case MatchTime.Medium: {
							return KickForTouchOwnHalf.TimeMedium;
						}
						case MatchTime.Late: {
							return KickForTouchOwnHalf.TimeLate;
						}
						case MatchTime.Added: {
							return KickForTouchOwnHalf.TimeAdded;
						}
						default: {
							return KickForTouchOwnHalf.TimeLate;
						}
					}
				}
			}

			return KickForTouchOwnHalf.TimeLate;
		}

		/// <summary>
		/// Up to MatchTimeMedium is Early, up to MatchTimeLate is Medium, above MatchTimeAdded is
		/// Added, and everything else is Late. With defaults 30/60/80: 20 gives Early, 45 gives
		/// Medium, 70 and 80 give Late, and 85 gives Added. A NaN time fails every comparison and
		/// lands in Late. The thresholds must ascend; if MatchTimeAdded were below MatchTimeLate,
		/// Late could never be returned.
		/// </summary>
		private MatchTime GetMatchTime(float time) {
			if (time <= MatchTimeMedium) {
				return MatchTime.Early;
			} else if (time > MatchTimeMedium && time <= MatchTimeLate) {
				return MatchTime.Medium;
			} else if (time > MatchTimeAdded) {
				return MatchTime.Added;
			} else {
				return MatchTime.Late;
			}
		}

		private enum MatchTime {
			Early,
			Medium,
			Late,
			Added
		}

		/// <summary>
		/// Weights for seven attack options in one formation. The defaults add up to 1.0 (three at
		/// 0.2, four at 0.1), but nothing here enforces that sum.
		/// </summary>
		[System.Serializable]
		public class TacticsFormationTunables {
			[SerializeField]
			public float Expansive = 0.2f;

			[SerializeField]
			public float CrashBall = 0.2f;

			[SerializeField]
			public float PickAndGo = 0.2f;

			[SerializeField]
			public float CreativeA = 0.1f;

			[SerializeField]
			public float CreativeB = 0.1f;

			[SerializeField]
			public float CreativeC = 0.1f;

			[SerializeField]
			public float CreativeD = 0.1f;
		}

		[System.Serializable]
		public class TacticsFieldPositionTunables {
			[SerializeField]
			public TacticsFormationTunables RuckMaul;

			[SerializeField]
			public TacticsFormationTunables Scrum;

			[SerializeField]
			public TacticsFormationTunables Lineout;
		}

		/// <summary>
		/// Four weights named for winning or losing by a close or tight margin. The tight defaults
		/// are half the close ones.
		/// </summary>
		[System.Serializable]
		public class DropGoalChoiceTunables {
			[SerializeField]
			public float WinningClose = 0.1f;

			[SerializeField]
			public float WinningTight = 0.05f;

			[SerializeField]
			public float LosingClose = 0.1f;

			[SerializeField]
			public float LosingTight = 0.05f;
		}

		[System.Serializable]
		public class DropGoalFieldPositionTunables {
			[SerializeField]
			public DropGoalChoiceTunables TimeEarly;

			[SerializeField]
			public DropGoalChoiceTunables TimeMedium;

			[SerializeField]
			public DropGoalChoiceTunables TimeLate;

			[SerializeField]
			public DropGoalChoiceTunables TimeAdded;
		}

		/// <summary>
		/// Eight weights named for winning or losing by a large, medium, close or tight margin, all
		/// defaulting to 0.1.
		/// </summary>
		[System.Serializable]
		public class KickForTouchChoiceTunables {
			[SerializeField]
			public float WinningLarge = 0.1f;

			[SerializeField]
			public float WinningMedium = 0.1f;

			[SerializeField]
			public float WinningClose = 0.1f;

			[SerializeField]
			public float WinningTight = 0.1f;

			[SerializeField]
			public float LosingLarge = 0.1f;

			[SerializeField]
			public float LosingMedium = 0.1f;

			[SerializeField]
			public float LosingClose = 0.1f;

			[SerializeField]
			public float LosingTight = 0.1f;
		}

		[System.Serializable]
		public class KickForTouchFieldPositionTunables {
			[SerializeField]
			public KickForTouchChoiceTunables TimeEarly;

			[SerializeField]
			public KickForTouchChoiceTunables TimeMedium;

			[SerializeField]
			public KickForTouchChoiceTunables TimeLate;

			[SerializeField]
			public KickForTouchChoiceTunables TimeAdded;
		}
	}
}
