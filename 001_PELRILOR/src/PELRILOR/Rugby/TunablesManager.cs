/*
 * Gathers the match's tunables components on one scene object and makes that object reachable
 * through a static instance. Awake registers the instance and fills every public
 * MonoBehaviour-typed field the scene left empty, reusing a component of exactly that type on the
 * same object or adding one. Init runs later as a coroutine: it makes sure the Tactics child holds
 * an object for each pass-line tactic, then hands over to the pass line's own Init, so it has to
 * follow Awake. The per-team getters ignore the team they are given and return the shared fields.
 */
using System.Collections;
using System.Reflection;
using PELRILOR.Rugby.Gameplay;
using UnityEngine;

namespace PELRILOR.Rugby
{
    /// <summary>
    /// The scene object "TunablesManager" that holds every tunables component of the match. A
    /// field the scene leaves unset takes the component of its type on this object, or else a new one
    /// with its default values. The decision and tactic choice tunables are asked for by team; both
    /// teams play to the one set.
    /// </summary>
    public class TunablesManager : MonoBehaviour
    {
        /// <summary>
        /// The objects PasslineTunables.Init looks for under "TunablesManager/Tactics", one for each
        /// attacking tactic.
        /// </summary>
        private static readonly string[] PasslineTacticNames =
        {
            "ExpansivePasslineTunables", "CrashBallPasslineTunables", "PickAndGoPasslineTunables",
            "SetPlayOnePasslineTunables", "SetPlayTwoPasslineTunables", "SetPlayThreePasslineTunables",
            "SetPlayFourPasslineTunables", "KickPasslineTunables",
        };

        /// <summary>
        /// Set by Awake, so the last manager to wake is the one returned. OnDestroy clears it only
        /// while it still points at that manager.
        /// </summary>
        private static TunablesManager instance;

        public Tunables CoreTunables;
        public AttributesTunables Attributes;
        public BallTunables Ball;
        public BehaviourDecisionTunables BehaviourDecision;
        public CardTunables Card;
        public CelebrationTunables Celebration;
        public ChaseTunables Chase;
        public ControlTunables Control;
        public DefensiveTunables Defensive;
        public EndOfHalfTunables EndOfHalf;
        public FormationTunables Formation;
        public GraphicsTunables Graphics;
        public HealthTunables Health;
        public HumanTunables Human;
        public KickAngleTunables KickAngle;
        public KickCurvesTunables KickCurves;
        public LineoutTunables Lineout;
        public MaulTunables Maul;
        public MovementTunables Movement;
        public OffTheBallTunables OffTheBall;
        public PassTunables Pass;
        public PasslineTunables Passline;
        public PathfindingTunables Pathfinding;
        public PenaltyChoiceTunables PenaltyChoice;
        public PickupTunables Pickup;
        public RuckTunables Ruck;
        public RulesTunables Rules;
        public RunTunables Run;
        public ScrumTunables Scrum;
        public SpecialMoveTunables SpecialMove;
        public SubstitutionTunables Substitution;
        public TackleTunables Tackle;
        public TeamMomentumTunables TeamMomemtum;

        public ConversionPositionTunables ConversionPosition;
        public DropoutPositionTunables DropoutPosition;
        public KickoffPositionTunables KickoffPosition;
        public LineoutPositionTunables LineoutPosition;
        public LineoutPositionFiveManTunables LineoutPositionFiveMan;
        public LineoutPositionTwoManTunables LineoutPositionTwoMan;
        public PenaltyKickAtGoalPositionTunables PenaltyKickAtGoalPosition;
        public PenaltyPositionTunables PenaltyPosition;
        public PenaltyPuntPositionTunables PenaltyPuntPosition;
        public PreGameLineupPositionTunables PreGameLineupPosition;
        public RuckDrillPositionTunables RuckDrillPosition;

        public AttackTacticChoiceTunables AttackTacticChoice;
        public DefenseTacticChoiceTunables DefenseTacticChoice;
        public FlyHalfDecisionTunables FlyHalfDecision;
        public FullbackDecisionTunables FullbackDecision;
        public InsideDecisionTunables InsideDecision;
        public OutsideDecisionTunables OutsideDecision;
        public ScrumHalfDecisionTunables ScrumHalfDecision;

        /// <summary>
        /// Null before any manager has woken and after it has been destroyed, so callers check
        /// Exists first.
        /// </summary>
        public static TunablesManager GetInstance()
        {
            return instance;
        }

        public static bool Exists()
        {
            return instance != null;
        }

        private void Awake()
        {
            instance = this;

            // Reflects over the public instance fields of the runtime type, so a subclass's extra
            // MonoBehaviour fields are filled as well. Fields whose type is not a MonoBehaviour
            // are skipped.
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // The cast makes this test use Unity's equality, so a field that points at a
                // destroyed component counts as empty, just like a true null.
                if (typeof(MonoBehaviour).IsAssignableFrom(field.FieldType) && (MonoBehaviour)field.GetValue(this) == null)
                {
                    // Only an exact type match counts: a component of a derived type does not fill
                    // a field of its base type. When several components share the type, the first
                    // one found is used.
                    Component component = System.Array.Find(GetComponents<MonoBehaviour>(), c => c.GetType() == field.FieldType);
                    if (component == null)
                    {
                        component = gameObject.AddComponent(field.FieldType);
                    }
                    field.SetValue(this, component);
                }
            }
        }

        private void OnDestroy()
        {
            // Without this check, destroying an older manager after a newer one has woken would
            // wipe out the newer one's registration.
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Readies the pass line's tactic tunables, giving each tactic the defaults where the scene
        /// has none.
        /// </summary>
        public IEnumerator Init()
        {
            // Only a direct child named Tactics is used. If the scene has none, one is created
            // under this object.
            Transform tactics = transform.FindChild("Tactics");
            if (tactics == null)
            {
                tactics = new GameObject("Tactics").transform;
                tactics.parent = transform;
            }
            foreach (string tacticName in PasslineTacticNames)
            {
                // Tactic objects already in the scene are kept as they are. Only a missing name
                // gets a fresh object with a TacticPasslineTunables component that holds its
                // default values.
                if (tactics.FindChild(tacticName) == null)
                {
                    GameObject tactic = new GameObject(tacticName);
                    tactic.transform.parent = tactics;
                    tactic.AddComponent<TacticPasslineTunables>();
                }
            }

            // This runs after the tactic objects exist, so the pass line finds one for each
            // tactic. Passline was filled in Awake if the scene left it empty. This coroutine ends
            // only when Passline.Init ends.
            yield return StartCoroutine(Passline.Init());
        }

        /// <summary>
        /// Both teams use the one set of decision and tactic choice tunables.
        /// </summary>
        public IEnumerator InitTeamSpecificTunables(Team homeTeam, Team awayTeam)
        {
            yield break;
        }

        /// <summary>
        /// The team is never read. Both sides get the same component, so a change made through it
        /// affects both teams.
        /// </summary>
        public FlyHalfDecisionTunables GetFlyHalfDecisionTunables(Team team)
        {
            return FlyHalfDecision;
        }

        public InsideDecisionTunables GetInsideDecisionTunables(Team team)
        {
            return InsideDecision;
        }

        public OutsideDecisionTunables GetOutsideDecisionTunables(Team team)
        {
            return OutsideDecision;
        }

        public FullbackDecisionTunables GetFullbackDecisionTunables(Team team)
        {
            return FullbackDecision;
        }

        public ScrumHalfDecisionTunables GetScrumHalfDecisionTunables(Team team)
        {
            return ScrumHalfDecision;
        }

        /// <summary>
        /// Like the decision getters, this returns the one shared field whichever team asks, so
        /// attack tactic choices cannot differ between the sides.
        /// </summary>
        public AttackTacticChoiceTunables GetAttackTacticChoiceTunables(Team team)
        {
            return AttackTacticChoice;
        }

        public DefenseTacticChoiceTunables GetDefenseTacticChoiceTunables(Team team)
        {
            return DefenseTacticChoice;
        }
    }
}
