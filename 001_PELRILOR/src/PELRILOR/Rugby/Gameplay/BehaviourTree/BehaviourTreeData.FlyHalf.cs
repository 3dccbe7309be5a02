/*
 * Builds the fly-half part of the behaviour tree by assigning one BehaviourNode per field, from
 * the FlyHalfTree root down to leaf selectors. Each branch node has a Weight lambda that returns a
 * fixed positive value when its condition holds and 0 otherwise. The conditions cover pitch zone,
 * creativity band, lateral position, match time or score differential. Each branch also has a
 * Children lambda that builds its array on first call and caches it in a matching ...Children
 * field. Leaf nodes have a Selector that reads or rolls the player's DiceRoll, fetches
 * FlyHalfDecisionTunables for the team and returns a shared node such as PassTree, GrubberKick,
 * KickDownField, DropGoalKick or KickForTouch.
 */
using System;
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay.BehaviourTree {
	public partial class BehaviourTreeData {
		/// <summary>
		/// Must run before any node's Children lambda is invoked. The lambdas read fields such as
		/// FlyHalfInOpp22HighCreativityDefault that are assigned further down this body. The first
		/// call caches whatever those fields hold at that moment in the matching ...Children field,
		/// and this method never resets those caches.
		/// </summary>
		public void InitializeFlyHalfData() {
			// Leaf with a constant weight of 3. DiceRoll is tested against cumulative thresholds:
			// with OpponentHalfDefaultKickChance at 0.3, a roll of 0.25 takes the kick branch and
			// a roll of 0.6 falls through to PassTree.
			FlyHalfInOpponentHalfDefault = new BehaviourNode() {
				Name = "FlyHalfInOpponentHalfDefault",
				Weight = (Context ctxt) => 3f,
				Selector = (Context ctxt) => {
					// DiceRoll is read only after this call, and every threshold below compares
					// that same value.
					ctxt.Player.BehaviourLogic.CheckForDecidedBehaviour();
					// Tunables are fetched for ctxt.Team on every selection rather than held by
					// the node.
					FlyHalfDecisionTunables flyHalfDecisionTunables = TunablesManager.GetInstance().GetFlyHalfDecisionTunables(ctxt.Team);
					if (ctxt.Player.BehaviourLogic.DiceRoll <= flyHalfDecisionTunables.OpponentHalfDefaultKickChance) {
						// A tap kick this phase forces GrubberKick in place of the weighted kick
						// choice, and no second random draw is made.
						if (ctxt.Team.WasTapKickTakenThisPhase) {
							return GrubberKick;
						}
						// A separate draw picks the kick type, so the kick-or-pass decision held
						// in DiceRoll is not reused to split kick types.
						float value = UnityEngine.Random.value;
						// Candidates and chances are paired in order: the cross-kick chance maps
						// to KickDownField, the grubber chance to GrubberKick and the downfield
						// chance to KickDownField again. Only the grubber share leads to a
						// different node.
						return this.MakeWeightedChoice(value, KickDownField, GrubberKick, KickDownField, flyHalfDecisionTunables.OpponentHalfDefaultCrossKickChance, flyHalfDecisionTunables.OpponentHalfDefaultGrubberChance, flyHalfDecisionTunables.OpponentHalfDefaultDownfieldChance);
					}
					// Every roll above the kick chance returns PassTree, whether or not it falls
					// inside the kick+run+pass sum. With kick 0.3, run 0.2 and pass 0.4, a roll of
					// 0.8 passes this test and a roll of 0.95 fails it, but both end in PassTree.
					if (ctxt.Player.BehaviourLogic.DiceRoll <= flyHalfDecisionTunables.OpponentHalfDefaultKickChance + flyHalfDecisionTunables.OpponentHalfDefaultRunChance + flyHalfDecisionTunables.OpponentHalfDefaultPassChance) {
						return PassTree;
					}
					return PassTree;
				}
			};
			// Own-half leaf with a constant weight of 3. Here DiceRoll itself is the choice value,
			// with no separate kick-type draw.
			FlyHalfInOwnHalfDefault = new BehaviourNode() {
				Name = "FlyHalfInOwnHalfDefault",
				Weight = (Context ctxt) => 3f,
				Selector = (Context ctxt) => {
					ctxt.Player.BehaviourLogic.CheckForDecidedBehaviour();
					// After a tap kick this phase, the own-half fly half returns PassTree without
					// reading tunables or the roll.
					if (ctxt.Team.WasTapKickTakenThisPhase) {
						return PassTree;
					}
					FlyHalfDecisionTunables flyHalfDecisionTunables = TunablesManager.GetInstance().GetFlyHalfDecisionTunables(ctxt.Team);
					// Kick for touch gets a share only when KickLogic reports the kick-for-touch
					// zone; otherwise its chance is passed as 0.
					float defaultForTouchChance = ((!ctxt.Player.KickLogic.IsInKickForTouchZone()) ? 0f : flyHalfDecisionTunables.OwnHalfDefaultForTouchChance);
					// Four candidates with four chances in matching order. Both the run chance and
					// the pass chance map to PassTree.
					return this.MakeWeightedChoice(ctxt.Player.BehaviourLogic.DiceRoll, KickForTouch, KickDownField, PassTree, PassTree, defaultForTouchChance, flyHalfDecisionTunables.OwnHalfDefaultDownfieldChance, flyHalfDecisionTunables.OwnHalfDefaultRunChance, flyHalfDecisionTunables.OwnHalfDefaultPassChance);
				}
			};
			// Complement of the ...MatchScoreTight node: weight 3 when ScoreDifferential is above
			// WinningScoreTight. For any differential, exactly one of the pair is non-zero. The
			// children split on whether the player is inside the opponent 22.
			FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAddedMatchScoreCloseMediumHigh = new BehaviourNode() {
				Name = "FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAddedMatchScoreCloseMediumHigh",
				Weight = (Context ctxt) => (ctxt.Referee.ScoreDifferential > BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().WinningScoreTight) ? 3f : 0f,
				Children = () => FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAddedMatchScoreCloseMediumHighChildren ?? (FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAddedMatchScoreCloseMediumHighChildren = new BehaviourNode[2]
			{
				FlyHalfInOpp22HighCreativityDefault,
				FlyHalfInOppHalfHighCreativityDefault
			})
			};
			// Weight 3 when ScoreDifferential is at or below WinningScoreTight. A differential
			// exactly equal to WinningScoreTight lands here and leads straight to DropGoalKick.
			FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAddedMatchScoreTight = new BehaviourNode() {
				Name = "FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAddedMatchScoreTight",
				Weight = (Context ctxt) => (ctxt.Referee.ScoreDifferential <= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().WinningScoreTight) ? 3f : 0f,
				Children = () => FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAddedMatchScoreTightChildren ?? (FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAddedMatchScoreTightChildren = new BehaviourNode[1] { DropGoalKick })
			};
			// Late branch: needs more than MatchTimeLate total minutes and must not be the first
			// half. At exactly MatchTimeLate, this node and the TimeEarlyMedium sibling both weigh
			// 0. The same holds for first-half minutes past MatchTimeLate outside extra time.
			FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAdded = new BehaviourNode() {
				Name = "FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAdded",
				Weight = (Context ctxt) => (RugbyGame.GetInstance().Referee.MatchClock.TotalMinutes > BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().MatchTimeLate && !RugbyGame.GetInstance().Referee.MatchClock.IsFirstHalf) ? 3f : 0f,
				Children = () => FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAddedChildren ?? (FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAddedChildren = new BehaviourNode[2] { FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAddedMatchScoreTight, FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAddedMatchScoreCloseMediumHigh })
			};
			// Weight 3 before MatchTimeLate, or at any minute of the first half while InExtraTime
			// is set.
			FlyHalfInOppHalfHighCreatePitchPosCentTimeEarlyMedium = new BehaviourNode() {
				Name = "FlyHalfInOppHalfHighCreatePitchPosCentTimeEarlyMedium",
				Weight = (Context ctxt) => ((RugbyGame.GetInstance().Referee.MatchClock.TotalMinutes < BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().MatchTimeLate) || (RugbyGame.GetInstance().Referee.MatchClock.InExtraTime && RugbyGame.GetInstance().Referee.MatchClock.IsFirstHalf)) ? 3f : 0f,
				Children = () => FlyHalfInOppHalfHighCreatePitchPosCentTimeEarlyMediumChildren ?? (FlyHalfInOppHalfHighCreatePitchPosCentTimeEarlyMediumChildren = new BehaviourNode[2]
			{
				FlyHalfInOpp22HighCreativityDefault,
				FlyHalfInOppHalfHighCreativityDefault
			})
			};
			// Uses the absolute x coordinate, so positive and negative x are treated alike. An |x|
			// greater than PitchCentral gives weight 3.
			FlyHalfInOppHalfHighCreatePitchPositionWide = new BehaviourNode() {
				Name = "FlyHalfInOppHalfHighCreatePitchPositionWide",
				Weight = (Context ctxt) => (Mathf.Abs(ctxt.Player.Position.x) > BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().PitchCentral) ? 3f : 0f,
				Children = () => FlyHalfInOppHalfHighCreatePitchPositionWideChildren ?? (FlyHalfInOppHalfHighCreatePitchPositionWideChildren = new BehaviourNode[2]
			{
				FlyHalfInOpp22HighCreativityDefault,
				FlyHalfInOppHalfHighCreativityDefault
			})
			};
			// Central when |x| is at or below PitchCentral, so every x weighs 3 in exactly one of
			// the Central and Wide nodes. Central high-creativity play is then split by match
			// time.
			FlyHalfInOppHalfHighCreatePitchPositionCentral = new BehaviourNode() {
				Name = "FlyHalfInOppHalfHighCreatePitchPositionCentral",
				Weight = (Context ctxt) => (Mathf.Abs(ctxt.Player.Position.x) <= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().PitchCentral) ? 3f : 0f,
				Children = () => FlyHalfInOppHalfHighCreatePitchPositionCentralChildren ?? (FlyHalfInOppHalfHighCreatePitchPositionCentralChildren = new BehaviourNode[2] { FlyHalfInOppHalfHighCreatePitchPosCentTimeEarlyMedium, FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAdded })
			};
			// Low creativity away from the centre has PassTree as its only child.
			FlyHalfInOppHalfLowCreatePitchPositionWide = new BehaviourNode() {
				Name = "FlyHalfInOppHalfLowCreatePitchPositionWide",
				Weight = (Context ctxt) => (Mathf.Abs(ctxt.Player.Position.x) > BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().PitchCentral) ? 3f : 0f,
				Children = () => FlyHalfInOppHalfLowCreatePitchPositionWideChildren ?? (FlyHalfInOppHalfLowCreatePitchPositionWideChildren = new BehaviourNode[1] { PassTree })
			};
			// Applies outside the opponent 22 with a differential above WinningScoreClose, and
			// leads to PassTree.
			FlyHalfInOppHalfLowCreatePitchPosCentMatchScoreMedHigh = new BehaviourNode() {
				Name = "FlyHalfInOppHalfLowCreatePitchPosCentMatchScoreMedHigh",
				Weight = (Context ctxt) => (ctxt.Referee.ScoreDifferential > BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().WinningScoreClose && !ctxt.Player.IsInOpponent22()) ? 3f : 0f,
				Children = () => FlyHalfInOppHalfLowCreatePitchPosCentMatchScoreMedHighChildren ?? (FlyHalfInOppHalfLowCreatePitchPosCentMatchScoreMedHighChildren = new BehaviourNode[1] { PassTree })
			};
			// Applies outside the opponent 22 with a differential at or below WinningScoreClose,
			// and leads to DropGoalKick. Together with the MedHigh node, it covers every
			// differential outside the 22.
			FlyHalfInOppHalfLowCreatePitchPosCentMatchScoreTightClose = new BehaviourNode() {
				Name = "FlyHalfInOppHalfLowCreatePitchPosCentMatchScoreTightClose",
				Weight = (Context ctxt) => (ctxt.Referee.ScoreDifferential <= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().WinningScoreClose && !ctxt.Player.IsInOpponent22()) ? 3f : 0f,
				Children = () => FlyHalfInOppHalfLowCreatePitchPosCentMatchScoreTightCloseChildren ?? (FlyHalfInOppHalfLowCreatePitchPosCentMatchScoreTightCloseChildren = new BehaviourNode[1] { DropGoalKick })
			};
			// Weighs 3 inside the opponent 22 whatever the score. Both score nodes weigh 0 there,
			// so it is the only non-zero child of the central low-creativity node in that zone.
			FlyHalfInOpp22LowCreatePitchPositionCentral = new BehaviourNode() {
				Name = "FlyHalfInOpp22LowCreatePitchPositionCentral",
				Weight = (Context ctxt) => ctxt.Player.IsInOpponent22() ? 3f : 0f,
				Children = () => FlyHalfInOpp22LowCreatePitchPositionCentralChildren ?? (FlyHalfInOpp22LowCreatePitchPositionCentralChildren = new BehaviourNode[1] { DropGoalKick })
			};
			// The three children split the central low-creativity case into the opponent 22, then
			// tight-or-close and medium-or-high score outside it.
			FlyHalfInOppHalfLowCreatePitchPositionCentral = new BehaviourNode() {
				Name = "FlyHalfInOppHalfLowCreatePitchPositionCentral",
				Weight = (Context ctxt) => (Mathf.Abs(ctxt.Player.Position.x) <= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().PitchCentral) ? 3f : 0f,
				Children = () => FlyHalfInOppHalfLowCreatePitchPositionCentralChildren ?? (FlyHalfInOppHalfLowCreatePitchPositionCentralChildren = new BehaviourNode[3]
			{
				FlyHalfInOpp22LowCreatePitchPositionCentral,
				FlyHalfInOppHalfLowCreatePitchPosCentMatchScoreTightClose,
				FlyHalfInOppHalfLowCreatePitchPosCentMatchScoreMedHigh
			})
			};
			// Tight score before MatchTimeLate: weight 3 when TotalMinutes is below MatchTimeLate.
			// The TimeLateAdded sibling takes minutes at or above it, so the pair covers every
			// minute.
			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTightTimeEarlyMedium = new BehaviourNode() {
				Name = "FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTightTimeEarlyMedium",
				Weight = (Context ctxt) => (RugbyGame.GetInstance().Referee.MatchClock.TotalMinutes < BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().MatchTimeLate) ? 3f : 0f,
				Children = () => FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTightTimeEarlyMediumChildren ?? (FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTightTimeEarlyMediumChildren = new BehaviourNode[2]
			{
				FlyHalfInOpp22MediumCreativityAlternate,
				FlyHalfInOppHalfMediumCreativityAlternate
			})
			};
			// From MatchTimeLate on, regardless of half or extra time, a tight score leads only to
			// DropGoalKick.
			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTightTimeLateAdded = new BehaviourNode() {
				Name = "FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTightTimeLateAdded",
				Weight = (Context ctxt) => (RugbyGame.GetInstance().Referee.MatchClock.TotalMinutes >= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().MatchTimeLate) ? 3f : 0f,
				Children = () => FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTightTimeLateAddedChildren ?? (FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTightTimeLateAddedChildren = new BehaviourNode[1] { DropGoalKick })
			};
			// Needs all three conditions: at least MatchTimeLate minutes, InExtraTime not set, and
			// not the first half.
			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreCloseTimeLate = new BehaviourNode() {
				Name = "FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreCloseTimeLate",
				Weight = (Context ctxt) => (((RugbyGame.GetInstance().Referee.MatchClock.TotalMinutes >= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().MatchTimeLate) && !RugbyGame.GetInstance().Referee.MatchClock.InExtraTime) && !RugbyGame.GetInstance().Referee.MatchClock.IsFirstHalf) ? 3f : 0f,
				Children = () => FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreCloseTimeLateChildren ?? (FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreCloseTimeLateChildren = new BehaviourNode[2]
			{
				FlyHalfInOpp22MediumCreativityAlternate,
				FlyHalfInOppHalfMediumCreativityAlternate
			})
			};
			// Any one of three cases applies: before MatchTimeLate, the first half while
			// InExtraTime is set, or outside the first half from MatchTimeAdded on. In the second
			// half outside extra time, past both MatchTimeLate and MatchTimeAdded, this node and
			// CloseTimeLate can both weigh 3.
			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreCloseTimeEarlyMediumAdded = new BehaviourNode() {
				Name = "FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreCloseTimeEarlyMediumAdded",
				Weight = (Context ctxt) => (RugbyGame.GetInstance().Referee.MatchClock.TotalMinutes < BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().MatchTimeLate || (RugbyGame.GetInstance().Referee.MatchClock.InExtraTime && RugbyGame.GetInstance().Referee.MatchClock.IsFirstHalf) || (RugbyGame.GetInstance().Referee.MatchClock.TotalMinutes >= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().MatchTimeAdded && !RugbyGame.GetInstance().Referee.MatchClock.IsFirstHalf)) ? 3f : 0f,
				Children = () => FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreCloseTimeEarlyMediumAddedChildren ?? (FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreCloseTimeEarlyMediumAddedChildren = new BehaviourNode[2]
			{
				FlyHalfInOpp22MediumCreativityDefault,
				FlyHalfInOppHalfMediumCreativityDefault
			})
			};
			// Tight band: ScoreDifferential at or below WinningScoreTight; the children then split
			// on MatchTimeLate.
			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTight = new BehaviourNode() {
				Name = "FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTight",
				Weight = (Context ctxt) => (ctxt.Referee.ScoreDifferential <= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().WinningScoreTight) ? 3f : 0f,
				Children = () => FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTightChildren ?? (FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTightChildren = new BehaviourNode[2]
			{
				FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTightTimeLateAdded,
				FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTightTimeEarlyMedium
			})
			};
			// Close band: above WinningScoreTight and at or below WinningScoreClose. With Tight at
			// 3 and Close at 7, a differential of 5 lands here, 3 goes to the Tight node and 8 to
			// MedHigh.
			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreClose = new BehaviourNode() {
				Name = "FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreClose",
				Weight = (Context ctxt) => ((ctxt.Referee.ScoreDifferential > BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().WinningScoreTight) && (ctxt.Referee.ScoreDifferential <= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().WinningScoreClose)) ? 3f : 0f,
				Children = () => FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreCloseChildren ?? (FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreCloseChildren = new BehaviourNode[2]
			{
				FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreCloseTimeEarlyMediumAdded,
				FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreCloseTimeLate
			})
			};
			// Above WinningScoreClose, the choice skips any time split and goes to the
			// medium-creativity default leaves.
			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreMedHigh = new BehaviourNode() {
				Name = "FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreMedHigh",
				Weight = (Context ctxt) => (ctxt.Referee.ScoreDifferential > BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().WinningScoreClose) ? 3f : 0f,
				Children = () => FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreMedHighChildren ?? (FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreMedHighChildren = new BehaviourNode[2]
			{
				FlyHalfInOpp22MediumCreativityDefault,
				FlyHalfInOppHalfMediumCreativityDefault
			})
			};
			// Wide medium-creativity play skips the score and time splits and goes straight to the
			// default leaves.
			FlyHalfInOppHalfMedCreatePitchPositionWide = new BehaviourNode() {
				Name = "FlyHalfInOpp22MedCreatePitchPositionWide",
				Weight = (Context ctxt) => (Mathf.Abs(ctxt.Player.Position.x) > BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().PitchCentral) ? 3f : 0f,
				Children = () => FlyHalfInOppHalfMedCreatePitchPositionWideChildren ?? (FlyHalfInOppHalfMedCreatePitchPositionWideChildren = new BehaviourNode[2]
			{
				FlyHalfInOpp22MediumCreativityDefault,
				FlyHalfInOppHalfMediumCreativityDefault
			})
			};
			// The three children cover the MedHigh, Close and Tight score bands.
			FlyHalfInOppHalfMedCreatePitchPositionCentral = new BehaviourNode() {
				Name = "FlyHalfInOppHalfMedCreatePitchPositionCentral",
				Weight = (Context ctxt) => (Mathf.Abs(ctxt.Player.Position.x) <= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().PitchCentral) ? 3f : 0f,
				Children = () => FlyHalfInOppHalfMedCreatePitchPositionCentralChildren ?? (FlyHalfInOppHalfMedCreatePitchPositionCentralChildren = new BehaviourNode[3]
			{
				FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreMedHigh,
				FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreClose,
				FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTight
			})
			};
			// Leaf for outside the opponent 22. It follows the same kick-then-pass steps as the
			// default opponent-half selector, using the OppHalfHighCreativity tunables.
			FlyHalfInOppHalfHighCreativityDefault = new BehaviourNode() {
				Name = "FlyHalfInOppHalfHighCreativityDefault",
				Weight = (Context ctxt) => (!ctxt.Player.IsInOpponent22()) ? 3f : 0f,
				Selector = (Context ctxt) => {
					ctxt.Player.BehaviourLogic.CheckForDecidedBehaviour();
					FlyHalfDecisionTunables flyHalfDecisionTunables = TunablesManager.GetInstance().GetFlyHalfDecisionTunables(ctxt.Team);
					if (ctxt.Player.BehaviourLogic.DiceRoll <= flyHalfDecisionTunables.OppHalfHighCreativityKickChance) {
						if (ctxt.Team.WasTapKickTakenThisPhase) {
							return GrubberKick;
						}
						float value = UnityEngine.Random.value;
						return this.MakeWeightedChoice(value, KickDownField, GrubberKick, KickDownField, flyHalfDecisionTunables.OppHalfHighCreativityCrossKickChance, flyHalfDecisionTunables.OppHalfHighCreativityGrubberChance, flyHalfDecisionTunables.OppHalfHighCreativityDownfieldChance);
					}
					// The sum lists run before kick, but order does not change the threshold, and
					// every roll past the kick check returns PassTree.
					if (ctxt.Player.BehaviourLogic.DiceRoll <= flyHalfDecisionTunables.OppHalfHighCreativityRunChance + flyHalfDecisionTunables.OppHalfHighCreativityKickChance + flyHalfDecisionTunables.OppHalfHighCreativityPassChance) {
						return PassTree;
					}
					return PassTree;
				}
			};
			// Opponent-22 counterpart with weight 3 only when IsInOpponent22 holds; it reads the
			// Opp22HighCreativity tunables.
			FlyHalfInOpp22HighCreativityDefault = new BehaviourNode() {
				Name = "FlyHalfInOpp22HighCreativityDefault",
				Weight = (Context ctxt) => ctxt.Player.IsInOpponent22() ? 3f : 0f,
				Selector = (Context ctxt) => {
					ctxt.Player.BehaviourLogic.CheckForDecidedBehaviour();
					FlyHalfDecisionTunables flyHalfDecisionTunables = TunablesManager.GetInstance().GetFlyHalfDecisionTunables(ctxt.Team);
					if (ctxt.Player.BehaviourLogic.DiceRoll <= flyHalfDecisionTunables.Opp22HighCreativityKickChance) {
						if (ctxt.Team.WasTapKickTakenThisPhase) {
							return GrubberKick;
						}
						float value = UnityEngine.Random.value;
						return this.MakeWeightedChoice(value, KickDownField, GrubberKick, KickDownField, flyHalfDecisionTunables.Opp22HighCreativityCrossKickChance, flyHalfDecisionTunables.Opp22HighCreativityGrubberChance, flyHalfDecisionTunables.Opp22HighCreativityDownfieldChance);
					}
					if (ctxt.Player.BehaviourLogic.DiceRoll <= flyHalfDecisionTunables.Opp22HighCreativityRunChance + flyHalfDecisionTunables.Opp22HighCreativityKickChance + flyHalfDecisionTunables.Opp22HighCreativityPassChance) {
						return PassTree;
					}
					return PassTree;
				}
			};
			// Outside the 22, DiceRoll chooses only between PassTree and DropGoalKick, with no
			// kick-type draw and no tap-kick check.
			FlyHalfInOppHalfMediumCreativityAlternate = new BehaviourNode() {
				Name = "FlyHalfInOppHalfMediumCreativityAlternate",
				Weight = (Context ctxt) => (!ctxt.Player.IsInOpponent22()) ? 3f : 0f,
				Selector = (Context ctxt) => {
					ctxt.Player.BehaviourLogic.CheckForDecidedBehaviour();
					FlyHalfDecisionTunables flyHalfDecisionTunables = TunablesManager.GetInstance().GetFlyHalfDecisionTunables(ctxt.Team);
					// PassTree is paired with the pass chance and DropGoalKick with the drop-goal
					// chance, in that order.
					return this.MakeWeightedChoice(ctxt.Player.BehaviourLogic.DiceRoll, PassTree, DropGoalKick, flyHalfDecisionTunables.OppHalfMediumCreativityAlternatePassChance, flyHalfDecisionTunables.OppHalfMediumCreativityAlternateDropGoalChance);
				}
			};
			FlyHalfInOppHalfMediumCreativityDefault = new BehaviourNode() {
				Name = "FlyHalfInOppHalfMediumCreativityDefault",
				Weight = (Context ctxt) => (!ctxt.Player.IsInOpponent22()) ? 3f : 0f,
				Selector = (Context ctxt) => {
					// Instead of calling CheckForDecidedBehaviour, this selector draws a new
					// DiceRoll only when DecidedOnBehaviour is false. A player who has already
					// decided keeps its earlier roll.
					if (!ctxt.Player.BehaviourLogic.DecidedOnBehaviour) {
						ctxt.Player.BehaviourLogic.DiceRoll = UnityEngine.Random.value;
					}
					FlyHalfDecisionTunables flyHalfDecisionTunables = TunablesManager.GetInstance().GetFlyHalfDecisionTunables(ctxt.Team);
					// Past this point the steps match the other default selectors, using the
					// OppHalfMediumCreativityDefault tunables.
					if (ctxt.Player.BehaviourLogic.DiceRoll <= flyHalfDecisionTunables.OppHalfMediumCreativityDefaultKickChance) {
						if (ctxt.Team.WasTapKickTakenThisPhase) {
							return GrubberKick;
						}
						float value = UnityEngine.Random.value;
						return this.MakeWeightedChoice(value, KickDownField, GrubberKick, KickDownField, flyHalfDecisionTunables.OppHalfMediumCreativityDefaultCrossKickChance, flyHalfDecisionTunables.OppHalfMediumCreativityDefaultGrubberChance, flyHalfDecisionTunables.OppHalfMediumCreativityDefaultDownfieldChance);
					}
					if (ctxt.Player.BehaviourLogic.DiceRoll <= flyHalfDecisionTunables.OppHalfMediumCreativityDefaultRunChance + flyHalfDecisionTunables.OppHalfMediumCreativityDefaultKickChance + flyHalfDecisionTunables.OppHalfMediumCreativityDefaultPassChance) {
						return PassTree;
					}
					return PassTree;
				}
			};
			FlyHalfInOpp22MediumCreativityAlternate = new BehaviourNode() {
				Name = "FlyHalfInOpp22MediumCreativityAlternate",
				Weight = (Context ctxt) => ctxt.Player.IsInOpponent22() ? 3f : 0f,
				Selector = (Context ctxt) => {
					// Same conditional reroll as the medium default leaf: a decided player keeps
					// its stored DiceRoll.
					if (!ctxt.Player.BehaviourLogic.DecidedOnBehaviour) {
						ctxt.Player.BehaviourLogic.DiceRoll = UnityEngine.Random.value;
					}
					FlyHalfDecisionTunables flyHalfDecisionTunables = TunablesManager.GetInstance().GetFlyHalfDecisionTunables(ctxt.Team);
					// Opponent-22 version of the alternate choice between PassTree and
					// DropGoalKick, using the Opp22MediumCreativityAlternate chances.
					return this.MakeWeightedChoice(ctxt.Player.BehaviourLogic.DiceRoll, PassTree, DropGoalKick, flyHalfDecisionTunables.Opp22MediumCreativityAlternatePassChance, flyHalfDecisionTunables.Opp22MediumCreativityAlternateDropGoalChance);
				}
			};
			FlyHalfInOpp22MediumCreativityDefault = new BehaviourNode() {
				Name = "FlyHalfInOpp22MediumCreativityDefault",
				Weight = (Context ctxt) => ctxt.Player.IsInOpponent22() ? 3f : 0f,
				Selector = (Context ctxt) => {
					if (!ctxt.Player.BehaviourLogic.DecidedOnBehaviour) {
						ctxt.Player.BehaviourLogic.DiceRoll = UnityEngine.Random.value;
					}
					FlyHalfDecisionTunables flyHalfDecisionTunables = TunablesManager.GetInstance().GetFlyHalfDecisionTunables(ctxt.Team);
					// No kick-type draw and no tap-kick check: a roll at or below the grubber
					// chance goes straight to GrubberKick.
					if (ctxt.Player.BehaviourLogic.DiceRoll <= flyHalfDecisionTunables.Opp22MediumCreativityDefaultGrubberChance) {
						return GrubberKick;
					}
					// Every roll above the grubber chance ends in PassTree, whichever side of this
					// sum it falls on.
					if (ctxt.Player.BehaviourLogic.DiceRoll <= flyHalfDecisionTunables.Opp22MediumCreativityDefaultRunChance + flyHalfDecisionTunables.Opp22MediumCreativityDefaultGrubberChance + flyHalfDecisionTunables.Opp22MediumCreativityDefaultPassChance) {
						return PassTree;
					}
					return PassTree;
				}
			};
			// Creativity bands: High is at or above CreativityHigh, Low at or below CreativityLow,
			// and Medium strictly between. When CreativityLow is below CreativityHigh, each
			// creativity value weighs 3 in exactly one band.
			FlyHalfInOppHalfHighCreativity = new BehaviourNode() {
				Name = "FlyHalfInOppHalfHighCreativity",
				Weight = (Context ctxt) => (ctxt.Player.Attributes.Creativity >= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().CreativityHigh) ? 3f : 0f,
				Children = () => FlyHalfInOppHalfHighCreativityChildren ?? (FlyHalfInOppHalfHighCreativityChildren = new BehaviourNode[2] { FlyHalfInOppHalfHighCreatePitchPositionCentral, FlyHalfInOppHalfHighCreatePitchPositionWide })
			};
			// Low creativity splits on lateral position; only the central side goes on to check
			// the 22 and the score.
			FlyHalfInOppHalfLowCreativity = new BehaviourNode() {
				Name = "FlyHalfInOppHalfLowCreativity",
				Weight = (Context ctxt) => (ctxt.Player.Attributes.Creativity <= BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().CreativityLow) ? 3f : 0f,
				Children = () => FlyHalfInOppHalfLowCreativityChildren ?? (FlyHalfInOppHalfLowCreativityChildren = new BehaviourNode[2] { FlyHalfInOppHalfLowCreatePitchPositionCentral, FlyHalfInOppHalfLowCreatePitchPositionWide })
			};
			// Both bounds are strict, so values equal to CreativityLow or CreativityHigh fall to
			// the Low or High node instead.
			FlyHalfInOppHalfMediumCreativity = new BehaviourNode() {
				Name = "FlyHalfInOppHalfMediumCreativity",
				Weight = (Context ctxt) => ((ctxt.Player.Attributes.Creativity > BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().CreativityLow) && (ctxt.Player.Attributes.Creativity < BehaviourDecisionTunables.GetInstance().GetDifficultyTunables().CreativityHigh)) ? 3f : 0f,
				Children = () => FlyHalfInOppHalfMediumCreativityChildren ?? (FlyHalfInOppHalfMediumCreativityChildren = new BehaviourNode[2] { FlyHalfInOppHalfMedCreatePitchPositionCentral, FlyHalfInOppHalfMedCreatePitchPositionWide })
			};
			// Needs the ball and the own half, and excludes both the own 22 and the own end zone.
			FlyHalfInOwnHalf = new BehaviourNode() {
				Name = "FlyHalfInOwnHalf",
				Weight = (Context ctxt) => (ctxt.Player.HasBall && !ctxt.Player.IsInOwn22() && !ctxt.Player.IsInOwnEndZone() && ctxt.Player.IsInOwnHalf()) ? 3f : 0f,
				Children = () => FlyHalfInOwnHalfChildren ?? (FlyHalfInOwnHalfChildren = new BehaviourNode[1] { FlyHalfInOwnHalfDefault })
			};
			// Any ball carrier outside the own half who is not in the opponent end zone;
			// IsInOpponentEndZone is called with 0f.
			FlyHalfInOpponentHalf = new BehaviourNode() {
				Name = "FlyHalfInOpponentHalf",
				Weight = (Context ctxt) => (ctxt.Player.HasBall && !ctxt.Player.IsInOwnHalf() && !ctxt.Player.IsInOpponentEndZone(0f)) ? 3f : 0f,
				Children = () => FlyHalfInOpponentHalfChildren ?? (FlyHalfInOpponentHalfChildren = new BehaviourNode[3] { FlyHalfInOppHalfMediumCreativity, FlyHalfInOppHalfLowCreativity, FlyHalfInOppHalfHighCreativity })
			};
			// Weight 10 rather than 3, gated by the kick-for-touch zone rather than IsInOwn22. It
			// weighs 0 once a tap kick has been taken this phase.
			FlyHalfInOwn22 = new BehaviourNode() {
				Name = "FlyHalfInOwn22",
				Weight = (Context ctxt) => (ctxt.Player.HasBall && ctxt.Player.KickLogic.IsInKickForTouchZone() && !ctxt.Team.WasTapKickTakenThisPhase) ? 10f : 0f,
				Children = () => FlyHalfInOwn22Children ?? (FlyHalfInOwn22Children = new BehaviourNode[1] { KickForTouch })
			};
			// Weight 100, the largest in this method, when the player carries the ball in the own
			// end zone.
			FlyHalfInOwnEndZone = new BehaviourNode() {
				Name = "FlyHalfInOwnEndZone",
				Weight = (Context ctxt) => (ctxt.Player.HasBall && ctxt.Player.IsInOwnEndZone()) ? 100f : 0f,
				Children = () => FlyHalfInOwnEndZoneChildren ?? (FlyHalfInOwnEndZoneChildren = new BehaviourNode[2] { KickForTouch, TouchDownOwnEndzone })
			};
			// Root of the fly-half branch: weight 10 when CurrentRole is FlyHalf, else 0. The zone
			// branches are listed before OpenPlayTree.
			FlyHalfTree = new BehaviourNode() {
				Name = "FlyHalfTree",
				Weight = (Context ctxt) => (ctxt.Player.CurrentRole == PlayerRole.FlyHalf) ? 10f : 0f,
				Children = () => FlyHalfTreeChildren ?? (FlyHalfTreeChildren = new BehaviourNode[5] { FlyHalfInOwnEndZone, FlyHalfInOwn22, FlyHalfInOwnHalf, FlyHalfInOpponentHalf, OpenPlayTree })
			};
		}
	}
}
