/*
 * Tears down the fly-half branch of the behaviour-tree data held in this partial class. Three
 * methods act on two groups of fields: the node fields, on each of which Release is called, and
 * the Children fields, which NullifyFlyHalfChildren sets to null. ReleaseFlyHalfData reaches each
 * node through its field, so it only gets to the objects while NullifyFlyHalfData has not yet
 * cleared them. All three methods go from the most specific branches towards FlyHalfTree, which
 * always comes last.
 */
namespace PELRILOR.Rugby.Gameplay.BehaviourTree {
    public partial class BehaviourTreeData {
        /// <summary>
        /// Drops this object's references to the child collections of 28 fly-half nodes. Nothing is
        /// released here, and the node fields themselves stay set until NullifyFlyHalfData runs.
        /// </summary>
        public void NullifyFlyHalfChildren() {
			// The deepest condition branches are cleared first, followed by the lists for each
			// creativity level, then those for each pitch zone, then the root's own list.
			FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAddedMatchScoreCloseMediumHighChildren = null;

			FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAddedMatchScoreTightChildren = null;

			FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAddedChildren = null;

			FlyHalfInOppHalfHighCreatePitchPosCentTimeEarlyMediumChildren = null;

			FlyHalfInOppHalfHighCreatePitchPositionWideChildren = null;

			FlyHalfInOppHalfHighCreatePitchPositionCentralChildren = null;

			FlyHalfInOppHalfLowCreatePitchPositionWideChildren = null;

			FlyHalfInOppHalfLowCreatePitchPosCentMatchScoreMedHighChildren = null;

			FlyHalfInOppHalfLowCreatePitchPosCentMatchScoreTightCloseChildren = null;

			FlyHalfInOpp22LowCreatePitchPositionCentralChildren = null;

			FlyHalfInOppHalfLowCreatePitchPositionCentralChildren = null;

			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTightTimeEarlyMediumChildren = null;

			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTightTimeLateAddedChildren = null;

			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreCloseTimeLateChildren = null;

			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreCloseTimeEarlyMediumAddedChildren = null;

			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTightChildren = null;

			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreCloseChildren = null;

			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreMedHighChildren = null;

			FlyHalfInOppHalfMedCreatePitchPositionWideChildren = null;

			FlyHalfInOppHalfMedCreatePitchPositionCentralChildren = null;

			FlyHalfInOppHalfHighCreativityChildren = null;

			FlyHalfInOppHalfLowCreativityChildren = null;

			FlyHalfInOppHalfMediumCreativityChildren = null;

			FlyHalfInOwnHalfChildren = null;

			FlyHalfInOpponentHalfChildren = null;

			FlyHalfInOwn22Children = null;

			FlyHalfInOwnEndZoneChildren = null;

			// The root's child list is cleared last, after every branch list above.
			FlyHalfTreeChildren = null;
        }

		/// <summary>
		/// Releases 36 node objects in a fixed order: two zone defaults, then the
		/// condition-specific nodes, then the creativity defaults and alternates, then the
		/// creativity and zone branches, and FlyHalfTree last. None of these calls has a null
		/// check, and once NullifyFlyHalfData has run every one of these fields is null.
		/// </summary>
		public void ReleaseFlyHalfData() {
			FlyHalfInOpponentHalfDefault.Release();

			FlyHalfInOwnHalfDefault.Release();

			FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAddedMatchScoreCloseMediumHigh.Release();

			FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAddedMatchScoreTight.Release();

			FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAdded.Release();

			FlyHalfInOppHalfHighCreatePitchPosCentTimeEarlyMedium.Release();

			FlyHalfInOppHalfHighCreatePitchPositionWide.Release();

			FlyHalfInOppHalfHighCreatePitchPositionCentral.Release();

			FlyHalfInOppHalfLowCreatePitchPositionWide.Release();

			FlyHalfInOppHalfLowCreatePitchPosCentMatchScoreMedHigh.Release();

			FlyHalfInOppHalfLowCreatePitchPosCentMatchScoreTightClose.Release();

			FlyHalfInOpp22LowCreatePitchPositionCentral.Release();

			FlyHalfInOppHalfLowCreatePitchPositionCentral.Release();

			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTightTimeEarlyMedium.Release();

			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTightTimeLateAdded.Release();

			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreCloseTimeLate.Release();

			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreCloseTimeEarlyMediumAdded.Release();

			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTight.Release();

			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreClose.Release();

			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreMedHigh.Release();

			FlyHalfInOppHalfMedCreatePitchPositionWide.Release();

			FlyHalfInOppHalfMedCreatePitchPositionCentral.Release();

			// Six default and alternate nodes for the creativity levels and the opponent 22 are
			// released here. They come after the condition-specific nodes and before the
			// creativity branches.
			FlyHalfInOppHalfHighCreativityDefault.Release();

			FlyHalfInOpp22HighCreativityDefault.Release();

			FlyHalfInOppHalfMediumCreativityAlternate.Release();

			FlyHalfInOppHalfMediumCreativityDefault.Release();

			FlyHalfInOpp22MediumCreativityAlternate.Release();

			FlyHalfInOpp22MediumCreativityDefault.Release();

			FlyHalfInOppHalfHighCreativity.Release();

			FlyHalfInOppHalfLowCreativity.Release();

			FlyHalfInOppHalfMediumCreativity.Release();

			FlyHalfInOwnHalf.Release();

			FlyHalfInOpponentHalf.Release();

			FlyHalfInOwn22.Release();

			FlyHalfInOwnEndZone.Release();
			// The root is released only after every other fly-half node above it.
			FlyHalfTree.Release();
		}

		/// <summary>
		/// Clears the same 36 node fields in the same order as ReleaseFlyHalfData, so each released
		/// object loses this reference. The eight fields ending in Default or Alternate have no
		/// matching Children field in NullifyFlyHalfChildren.
		/// </summary>
		public void NullifyFlyHalfData() {
			FlyHalfInOpponentHalfDefault = null;

			FlyHalfInOwnHalfDefault = null;

			FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAddedMatchScoreCloseMediumHigh = null;

			FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAddedMatchScoreTight = null;

			FlyHalfInOppHalfHighCreatePitchPosCentTimeLateAdded = null;

			FlyHalfInOppHalfHighCreatePitchPosCentTimeEarlyMedium = null;

			FlyHalfInOppHalfHighCreatePitchPositionWide = null;

			FlyHalfInOppHalfHighCreatePitchPositionCentral = null;

			FlyHalfInOppHalfLowCreatePitchPositionWide = null;

			FlyHalfInOppHalfLowCreatePitchPosCentMatchScoreMedHigh = null;

			FlyHalfInOppHalfLowCreatePitchPosCentMatchScoreTightClose = null;

			FlyHalfInOpp22LowCreatePitchPositionCentral = null;

			FlyHalfInOppHalfLowCreatePitchPositionCentral = null;

			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTightTimeEarlyMedium = null;

			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTightTimeLateAdded = null;

			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreCloseTimeLate = null;

			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreCloseTimeEarlyMediumAdded = null;

			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreTight = null;

			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreClose = null;

			FlyHalfInOppHalfMedCreatePitchPosCentMatchScoreMedHigh = null;

			FlyHalfInOppHalfMedCreatePitchPositionWide = null;

			FlyHalfInOppHalfMedCreatePitchPositionCentral = null;

			FlyHalfInOppHalfHighCreativityDefault = null;

			FlyHalfInOpp22HighCreativityDefault = null;

			FlyHalfInOppHalfMediumCreativityAlternate = null;

			FlyHalfInOppHalfMediumCreativityDefault = null;

			FlyHalfInOpp22MediumCreativityAlternate = null;

			FlyHalfInOpp22MediumCreativityDefault = null;

			FlyHalfInOppHalfHighCreativity = null;

			FlyHalfInOppHalfLowCreativity = null;

			FlyHalfInOppHalfMediumCreativity = null;

			FlyHalfInOwnHalf = null;

			FlyHalfInOpponentHalf = null;

			FlyHalfInOwn22 = null;

			FlyHalfInOwnEndZone = null;
			// The root reference is dropped last, and after this none of the node fields cleared
			// here holds an object.
			FlyHalfTree = null;
		}
    }
}
