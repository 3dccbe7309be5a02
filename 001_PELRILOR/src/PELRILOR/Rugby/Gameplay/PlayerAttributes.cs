/*
 * Turns a player's stored ratings into the numbers gameplay uses: skill values reduced by lost
 * health, tackle, scrum, maul and ruck strengths, kick power and accuracy modifiers, and run,
 * sprint and acceleration speeds. The getters all read a PlayerData that is set by
 * GenerateRandomPlayerStats or PopulatePlayerAttributes, so one of those must run first, and none
 * may run after ReleaseReferences. Outside practice mode, UpdateEnergy and UpdateHealth change the
 * stored condition values during play, bounding Health to 0–100 and pulling Energy down to Health
 * when it is higher. Speed and acceleration come from two lookup tables of stat brackets built in
 * the constructor, with the value interpolated inside the first bracket the stat reaches.
 */
using UnityEngine;

namespace PELRILOR.Rugby.Gameplay
{
    public class PlayerAttributes
    {

        #region PUBLIC VARIABLES

        /// <summary>
        /// Energy band returned by GetCurrentEnergyLevel, chosen from the ratio of Energy to
        /// Health.
        /// </summary>
        public enum HealthLossModifier
        {
            LowEnergy,
            MediumEnergy,
            HighEnergy,
            VeryHighEnergy
        }


        #endregion

        #region PRIVATE VARIABLES

        /// <summary>
        /// Acceleration brackets ordered by descending MinStat; GetAcceleration takes the first
        /// bracket whose MinStat the acceleration score reaches, and Min/Max are the bounds of the
        /// divisor t used there.
        /// </summary>
        private MovementBlock[] accelerationBlock;
        /// <summary>
        /// Sprint brackets ordered by descending MinStat; GetSprintSpeed takes the first bracket
        /// the speed stat reaches and interpolates between its Min and Max speeds.
        /// </summary>
        private MovementBlock[] sprintBlock;
        public enum EnergyModifyingEvent
        {
            MakeTackle,
            GetTackled,
            Rucking,
            Scrummaging,
            Mauling,
            LineoutJump,
            LineOutLift,
            Standing,
            Moving,
            ReplenishEnergyToFull
        }

        public enum HealthModifyingEvent
        {
            Halftime,
            Fulltime,
            ExtraTime,
            Playing,
            PermanentInjury,
            TemporaryInjury
        }

        /// <summary>
        /// Selects the speed formula in GetRunSpeed and whether GetAcceleration measures the gap
        /// between sprint and run speed.
        /// </summary>
        public enum RunMode
        {
            Sprint,
            Run,
            Walk
        };

        /// <summary>
        /// One bracket of a lookup table: MinStat is the lowest stat that falls in it, and the
        /// MinStat of the entry before it (or 100 for the first entry) is its top.
        /// </summary>
        private struct MovementBlock
        {
            public int MinStat;
            public float Min;
            public float Max;

            public MovementBlock(int minStat, float minSpeed, float maxSpeed)
            {
                MinStat = minStat;
                Min = minSpeed;
                Max = maxSpeed;
            }
        }

        /// <summary>
        /// Matches the three skill slots (Skill1 to Skill3) that DoesPlayerPossesSkill checks.
        /// </summary>
        public const int NumberOfPlayerSkills = 3;

        #endregion

        #region PRIVATE PROPERTIES

        private Player player;
        /// <summary>
        /// Null until GenerateRandomPlayerStats or PopulatePlayerAttributes runs, and nulled again
        /// by ReleaseReferences; every getter that reads it throws a NullReferenceException in
        /// those states.
        /// </summary>
        private PlayerData playerData;
        #endregion

        #region PUBLIC PROPERTIES

        /// <summary>
        /// Only stores the player and builds the lookup tables; no PlayerData is attached yet, so a
        /// populate or generate call has to follow before any stat is read.
        /// </summary>
        public PlayerAttributes(Player player)
        {
            this.player = player;
            // The brackets span scores 90–100, 75–89, 65–74 and 40–64; a score below 40 matches
            // none, and GetAcceleration then keeps t at 5.
            accelerationBlock = new MovementBlock[] {
                new MovementBlock(90, 0, 1),
                new MovementBlock(75, 1, 2f),
                new MovementBlock(65, 2f,3),
                new MovementBlock(40, 3,4f)
            };

            // The last bracket has MinStat 0, so any non-negative speed stat matches one; 95 and
            // above all give 9.5.
            sprintBlock = new MovementBlock[] {
                new MovementBlock(95, 9.5f, 9.5f),
                new MovementBlock(85, 9f, 9.5f),
                new MovementBlock(75, 8.5f, 9f),
                new MovementBlock(65, 8f, 8.5f),
                new MovementBlock(55, 7.5f, 8f),
                new MovementBlock(0, 7f, 7.5f)
            };
        }

        /// <summary>
        /// Drops every reference the object holds; after this any stat access or speed calculation
        /// throws a NullReferenceException.
        /// </summary>
        public void ReleaseReferences()
        {
            accelerationBlock = null;
            sprintBlock = null;
            player = null;
            playerData = null;
        }

        /// <summary>
        /// Raw* properties return the stored rating unchanged, while the Get* methods below
        /// subtract a health penalty.
        /// </summary>
        public float RawPassing
        {
            get
            {
                return playerData.Attributes.Passing;
            }
        }

        public float RawHandling
        {
            get
            {
                return playerData.Attributes.Handling;
            }
        }

        public float Health
        {
            get
            {
                return playerData.Attributes.Health;
            }
        }

        public float Energy
        {
            get
            {
                return playerData.Attributes.Energy;
            }
        }

        public int Stamina
        {
            get
            {
                return playerData.Attributes.Stamina;
            }
        }

        public int Agility
        {
            get
            {
                return playerData.Attributes.Agility;
            }
        }

        public int AccelerationScore
        {
            get
            {
                return playerData.Attributes.Acceleration;
            }
        }

        public int Creativity
        {
            get
            {
                return playerData.Attributes.Creativity;
            }
        }

        public int Strength
        {
            get
            {
                return playerData.Attributes.Strength;
            }
        }

        public int Weight
        {
            get
            {
                return playerData.PlayerBio.Weight;
            }
        }

        /// <summary>
        /// Weight as a fraction of the tuned MaxWeight, for example 100 / 125 = 0.8; it exceeds 1
        /// for players heavier than MaxWeight.
        /// </summary>
        public float NormalizedWeight
        {
            get
            {
                return (float)playerData.PlayerBio.Weight / (float)AttributesTunables.GetInstance().MaxWeight;
            }
        }

        public string FootPreference
        {
            get
            {
                return playerData.PlayerBio.FootPreference;
            }
        }

        public int GoalKicking
        {
            get
            {
                return playerData.Attributes.GoalKicking;
            }
        }

        #endregion


        #region PUBLIC FUNCTIONS

        /// <summary>
        /// Replaces any existing PlayerData with a new one and rolls speed, acceleration, rucking,
        /// scrummaging and stamina from the player's Role; the other ratings are not assigned here,
        /// and health and energy start full.
        /// </summary>
        public void GenerateRandomPlayerStats()
        {
            playerData = new PlayerData();

            PlayerRole pos = player.Role;
            // Movement & inital balance
            switch (pos)
            {
                case PlayerRole.LooseheadProp:
                case PlayerRole.Hooker:
                case PlayerRole.TightheadProp:
                case PlayerRole.Number4Lock:
                case PlayerRole.Number5Lock:
                case PlayerRole.BlindsideFlanker:
                case PlayerRole.OpensideFlanker:
                    // Props, hooker, locks and flankers use the forwards ranges; NumberEight is
                    // not in this case list and falls to the default ranges.
                    playerData.Attributes.Speed = Random.Range(MovementTunables.GetInstance().ForwardsSpeedAttMin, MovementTunables.GetInstance().ForwardsSpeedAttMax);
                    playerData.Attributes.Acceleration = Random.Range(MovementTunables.GetInstance().ForwardsAccelerationAttMin, MovementTunables.GetInstance().ForwardsAccelerationAttMax);
                    break;
                // Wingers
                case PlayerRole.LeftWing:
                case PlayerRole.RightWing:
                    playerData.Attributes.Speed = Random.Range(MovementTunables.GetInstance().WingersSpeedAttMin, MovementTunables.GetInstance().WingersSpeedAttMax);
                    playerData.Attributes.Acceleration = Random.Range(MovementTunables.GetInstance().WingersAccelerationAttMin, MovementTunables.GetInstance().WingersAccelerationAttMax);
                    break;
                // Backs
                default:
                    // Every role not listed above, including NumberEight, the halves and the
                    // centres, takes the backs ranges.
                    playerData.Attributes.Speed = Random.Range(MovementTunables.GetInstance().BacksSpeedAttMin, MovementTunables.GetInstance().BacksSpeedAttMax);
                    playerData.Attributes.Acceleration = Random.Range(MovementTunables.GetInstance().BacksAccelerationAttMin, MovementTunables.GetInstance().BacksAccelerationAttMax);
                    break;
            }


            //Rucking and scrummaging
            switch (pos)
            {
                // Front row forwards
                case PlayerRole.LooseheadProp:
                case PlayerRole.Hooker:
                case PlayerRole.TightheadProp:
                    // Unity's integer Random.Range excludes its upper bound, so Random.Range(5, 7)
                    // yields 5 or 6; the same applies to every integer range in this switch.
                    playerData.Attributes.Rucking = Random.Range(5, 7);
                    playerData.Attributes.Rucking = Random.Range(5, 7);
                    playerData.Attributes.Rucking = Random.Range(5, 7);
                    playerData.Attributes.Scrummaging = Random.Range(8, 10);
                    playerData.Attributes.Scrummaging = Random.Range(8, 10);
                    playerData.Attributes.Scrummaging = Random.Range(8, 10);
                    break;
                case PlayerRole.Number4Lock:
                case PlayerRole.Number5Lock:
                    playerData.Attributes.Rucking = Random.Range(6, 8);
                    playerData.Attributes.Rucking = Random.Range(6, 8);
                    playerData.Attributes.Scrummaging = Random.Range(7, 9);
                    playerData.Attributes.Scrummaging = Random.Range(7, 9);
                    break;
                case PlayerRole.BlindsideFlanker:
                case PlayerRole.OpensideFlanker:
                    playerData.Attributes.Rucking = Random.Range(8, 10);
                    playerData.Attributes.Rucking = Random.Range(8, 10);
                    playerData.Attributes.Scrummaging = Random.Range(5, 8);
                    playerData.Attributes.Scrummaging = Random.Range(5, 8);
                    break;
                case PlayerRole.NumberEight:
                    playerData.Attributes.Rucking = Random.Range(7, 9);
                    playerData.Attributes.Scrummaging = Random.Range(5, 8);
                    break;
                case PlayerRole.ScrumHalf:
                case PlayerRole.FlyHalf:
                case PlayerRole.LeftWing:
                    playerData.Attributes.Rucking = Random.Range(1, 3);
                    playerData.Attributes.Rucking = Random.Range(1, 3);
                    playerData.Attributes.Rucking = Random.Range(1, 3);
                    // Halves and the left wing get a scrummaging rating of 0, which makes
                    // GetScrumPowerStat zero or negative for them once health drops.
                    playerData.Attributes.Scrummaging = 0;
                    playerData.Attributes.Scrummaging = 0;
                    playerData.Attributes.Scrummaging = 0;
                    break;
                case PlayerRole.InsideCentre:
                case PlayerRole.OutsideCentre:
                    playerData.Attributes.Rucking = Random.Range(2, 4);
                    playerData.Attributes.Rucking = Random.Range(2, 4);
                    playerData.Attributes.Scrummaging = 0;
                    playerData.Attributes.Scrummaging = 0;
                    break;
                // back three
                default:
                    playerData.Attributes.Rucking = Random.Range(1, 3);
                    playerData.Attributes.Rucking = Random.Range(1, 3);
                    playerData.Attributes.Scrummaging = 0;
                    playerData.Attributes.Scrummaging = 0;
                    break;
            }

            // Stamina is rolled inside the same tuned bounds that UpdateEnergy and UpdateHealth
            // clamp it to.
            playerData.Attributes.Stamina = Random.Range(HealthTunables.GetInstance().StaminaMin, HealthTunables.GetInstance().StaminaMax);

            // A freshly generated player starts at full health and full energy.
            playerData.Attributes.Health = 100;
            playerData.Attributes.Energy = 100;
        }

        /// <summary>
        /// Attaches existing PlayerData instead of rolling new values; Health is reset to 100 only
        /// while the referee is in the Init state, so mid-match values otherwise carry over, but
        /// Energy is always set back to 100.
        /// </summary>
        public void PopulatePlayerAttributes(PlayerData data)
        {
            playerData = data;

            // If it is init then let's make the players health full, so they are as fresh as a daisy
            if (player.Referee.State == Referee.GameState.Init)
            {
                playerData.Attributes.Health = 100;
            }

            // Everyone is full of energy, lets start as we mean things to go...
            playerData.Attributes.Energy = 100;
        }

        /// <summary>
        /// Health-scaled stat: the penalty grows linearly from 0 at 100 health to the full tuned
        /// reduction at 0 health; for example Handling 80, reduction max 20 and Health 75 give 80 -
        /// 20 × 0.25 = 75.
        /// </summary>
        public float GetHandling()
        {
            return playerData.Attributes.Handling - (HealthTunables.GetInstance().StatHandlingReductionMax * ((100.0f - playerData.Attributes.Health) / 100.0f));
        }

        /// <summary>
        /// The methods from here to GetLineouts follow the same pattern, each pairing one stored
        /// rating with its own tuned reduction maximum.
        /// </summary>
        public float GetPassing()
        {
            return playerData.Attributes.Passing - (HealthTunables.GetInstance().StatPassingReductionMax * ((100.0f - playerData.Attributes.Health) / 100.0f));
        }

        public float GetKickingAccuracy()
        {
            return playerData.Attributes.Kicking - (HealthTunables.GetInstance().StatKickingReductionMax * ((100.0f - playerData.Attributes.Health) / 100.0f));
        }

        public float GetKickingPower()
        {
            return playerData.Attributes.KickingPower - (HealthTunables.GetInstance().StatKickingReductionMax * ((100.0f - playerData.Attributes.Health) / 100.0f));
        }

        public float GetGoalKicking()
        {
            return playerData.Attributes.GoalKicking - (HealthTunables.GetInstance().StatGoalKickingReductionMax * ((100.0f - playerData.Attributes.Health) / 100.0f));
        }

        public float GetTackling()
        {
            return playerData.Attributes.Tackling - (HealthTunables.GetInstance().StatTacklingingReductionMax * ((100.0f - playerData.Attributes.Health) / 100.0f));
        }

        public float GetRucking()
        {
            return playerData.Attributes.Rucking - (HealthTunables.GetInstance().StatRuckingReductionMax * ((100.0f - playerData.Attributes.Health) / 100.0f));
        }

        public float GetScrumPowerStat()
        {
            return playerData.Attributes.Scrummaging - (HealthTunables.GetInstance().StatScrummagingReductionMax * ((100.0f - playerData.Attributes.Health) / 100.0f));
        }

        public float GetHooking()
        {
            return playerData.Attributes.Hooking - (HealthTunables.GetInstance().StatHookingReductionMax * ((100.0f - playerData.Attributes.Health) / 100.0f));
        }

        public float GetLineouts()
        {
            return playerData.Attributes.LineOuts - (HealthTunables.GetInstance().StatLineoutsReductionMax * ((100.0f - playerData.Attributes.Health) / 100.0f));
        }

        /// <summary>
        /// Applies an energy change scaled by stamina; the stamina factor runs from 1 at StaminaMin
        /// down to 0 at StaminaMax and multiplies the spread between the minimum and maximum energy
        /// modifiers.
        /// </summary>
        public void UpdateEnergy(float energyDifference)
        {
            // In practice mode energy simply follows health, and the difference passed in is
            // ignored.
            if (RugbyGame.IsPracticeMode())
            {
                playerData.Attributes.Energy = playerData.Attributes.Health;
                return;
            }

            // Stamina is clamped to the tuned range so the factor below stays within 0 to 1.
            float stamina = playerData.Attributes.Stamina;
            if (stamina < HealthTunables.GetInstance().StaminaMin)
            {
                stamina = HealthTunables.GetInstance().StaminaMin;
            }
            else if (stamina > HealthTunables.GetInstance().StaminaMax)
            {
                stamina = HealthTunables.GetInstance().StaminaMax;
            }
            // Example: StaminaMin 40, StaminaMax 90 and stamina 65 give (90 - 65) / 50 = 0.5, so
            // the change is scaled by half the modifier spread.
            float staminaFactor = (HealthTunables.GetInstance().StaminaMax - stamina) / (HealthTunables.GetInstance().StaminaMax - HealthTunables.GetInstance().StaminaMin);
            float energyModifier = staminaFactor * (HealthTunables.GetInstance().MaxEnergyModifierValue - HealthTunables.GetInstance().MinEnergyModifierValue);
            playerData.Attributes.Energy += energyDifference * energyModifier;

            // Energy is capped at current Health and floored at 0, so a tired or injured player
            // cannot hold more energy than their health allows.
            if (playerData.Attributes.Energy > playerData.Attributes.Health)
            {
                playerData.Attributes.Energy = playerData.Attributes.Health;
            }

            if (playerData.Attributes.Energy < 0)
            {
                playerData.Attributes.Energy = 0;
            }
        }

        /// <summary>
        /// Applies a health change scaled by stamina / 100; for example stamina 80 and a change of
        /// -5 give -4, and the result is clamped to 0–100.
        /// </summary>
        public void UpdateHealth(float healthDifference)
        {
            // Practice mode keeps health full regardless of the change passed in.
            if (RugbyGame.IsPracticeMode())
            {
                playerData.Attributes.Health = 100;
                return;
            }

            float stamina = playerData.Attributes.Stamina;
            if (stamina < HealthTunables.GetInstance().StaminaMin)
            {
                stamina = HealthTunables.GetInstance().StaminaMin;
            }
            else if (stamina > HealthTunables.GetInstance().StaminaMax)
            {
                stamina = HealthTunables.GetInstance().StaminaMax;
            }
            float modifier = stamina / 100.0f;
            playerData.Attributes.Health += healthDifference * modifier;

            if (playerData.Attributes.Health < 0)
            {
                playerData.Attributes.Health = 0;
            }

            if (playerData.Attributes.Health > 100)
            {
                playerData.Attributes.Health = 100;
            }

            // Keeps Energy no higher than Health, so a health loss also lowers energy if needed.
            if (playerData.Attributes.Energy > playerData.Attributes.Health)
            {
                playerData.Attributes.Energy = playerData.Attributes.Health;
            }
        }

        /// <summary>
        /// Delegates to PlayerData, passing the role as its integer value.
        /// </summary>
        public float GetCurrentOVR()
        {
            return playerData.GetOverallForPosition((int)player.Role);
        }

        /// <summary>
        /// Break-tackle strength: aggression × 0.05 + weight/MaxWeight + strength × 0.3 + 0.4, plus
        /// 0.1 for TackleBreaker and 0.05 for CrashBall when useSkills is true; for example
        /// aggression 10, weight ratio 0.8 and strength 5 give 0.5 + 0.8 + 1.5 + 0.4 = 3.2.
        /// </summary>
        public float GetTackleeRating(bool useSkills)
        {
            float rating = 0.0f;

            rating += ((float)playerData.Attributes.Aggression) * 0.05f;
            rating += ((float)playerData.PlayerBio.Weight) / ((float)AttributesTunables.GetInstance().MaxWeight);
            rating += ((float)playerData.Attributes.Strength) * 0.3f;
            rating += 0.3f;
            rating += 0.1f;

            if (useSkills && this.DoesPlayerPossesSkill(PlayerData.PlayerSkill.TackleBreaker))
            {
                rating += 0.1f;
            }

            if (useSkills && this.DoesPlayerPossesSkill(PlayerData.PlayerSkill.CrashBall))
            {
                rating += 0.05f;
            }

            return rating;
        }

        /// <summary>
        /// Same base as GetTackleeRating, but tackling × 0.3 takes the place of the fixed 0.3 term,
        /// and the Tackling skill adds 0.15 when useSkills is true.
        /// </summary>
        public float GetTacklerRating(bool useSkills)
        {

            float rating = 0.0f;

            rating += ((float)playerData.Attributes.Aggression) * 0.05f;
            rating += ((float)playerData.PlayerBio.Weight) / ((float)AttributesTunables.GetInstance().MaxWeight);
            rating += ((float)playerData.Attributes.Strength) * 0.3f;
            rating += ((float)playerData.Attributes.Tackling) * 0.3f;
            rating += 0.1f;

            if (useSkills && this.DoesPlayerPossesSkill(PlayerData.PlayerSkill.Tackling))
            {
                rating += 0.15f;
            }

            return rating;
        }

        /// <summary>
        /// Clamps the stored KickingPower into the tuned kick-power range, which
        /// GetKickPowerNormalized relies on to return a value between 0 and 1.
        /// </summary>
        public float GetKickPower()
        {
            float power = playerData.Attributes.KickingPower;

            if (power < AttributesTunables.GetInstance().MinimumKickPower)
            {
                power = AttributesTunables.GetInstance().MinimumKickPower;
            }
            else if (power > AttributesTunables.GetInstance().MaximumKickPower)
            {
                power = AttributesTunables.GetInstance().MaximumKickPower;
            }

            return power;
        }

        /// <summary>
        /// Maps clamped power onto 0–1: MinimumKickPower gives 0 and MaximumKickPower gives 1.
        /// </summary>
        public float GetKickPowerNormalized()
        {
            float normalized = this.GetKickPower();
            float range = AttributesTunables.GetInstance().MaximumKickPower - AttributesTunables.GetInstance().MinimumKickPower;
            normalized = (normalized - AttributesTunables.GetInstance().MinimumKickPower) / range;

            return normalized;
        }

        /// <summary>
        /// Interpolates between the minimum and maximum kick-power modifiers by normalized power,
        /// then scales by a health factor.
        /// </summary>
        public float GetKickPowerModifier()
        {
            float result = this.GetKickPowerNormalized();
            float range = AttributesTunables.GetInstance().MaximumKickPowerModifier - AttributesTunables.GetInstance().MinimumKickPowerModifier;
            result = AttributesTunables.GetInstance().MinimumKickPowerModifier + result * range;

            // Adjust for health
            float healthModifier = (AttributesTunables.GetInstance().KickPowerHealthModifier - 1.0f + (this.Health / 100.0f)) / (AttributesTunables.GetInstance().KickPowerHealthModifier);
            // The health factor is (K - 1 + Health/100) / K with K = KickPowerHealthModifier, for
            // example K 4 and Health 80 give 3.8 / 4 = 0.95; when that is not positive, for
            // example K 0.5 and Health 20 giving -0.6, it falls back to Health/100 = 0.2.
            if (healthModifier <= 0.0f)
            {
                healthModifier = (this.Health / 100.0f);
            }
            result *= healthModifier;

            return result;
        }

        /// <summary>
        /// Rolls whether a kick's strength is accurate: the success chance is interpolated by
        /// normalized power, and on a miss a random error between the interpolated minus and plus
        /// bounds is added to 1.
        /// </summary>
        public float GetKickPowerAccuracy()
        {
            float normalized = this.GetKickPowerNormalized();
            float range = AttributesTunables.GetInstance().KickStrengthAccuracyChanceMax - AttributesTunables.GetInstance().KickStrengthAccuracyChanceMin;
            // With a zero chance range, the chance stays at 1.0, which the roll below never
            // exceeds, so the kick always lands at full accuracy.
            float chance = 1.0f;
            if (range != 0)
            {
                chance = normalized * range + AttributesTunables.GetInstance().KickStrengthAccuracyChanceMin;
            }

            float accuracyModifier = 1.0f;

            // Float Random.Range includes both ends, so the roll lies in 0 to 1 inclusive.
            float rng = Random.Range(0f, 100f) / 100.0f;
            if (chance < rng)
            {
                // Calculate as ratio between extremes
                float errorPlus = AttributesTunables.GetInstance().KickStrengthErrorMinPlus + normalized * (AttributesTunables.GetInstance().KickStrengthErrorMaxPlus - AttributesTunables.GetInstance().KickStrengthErrorMinPlus);
                float errorMinus = AttributesTunables.GetInstance().KickStrengthErrorMinMinus + normalized * (AttributesTunables.GetInstance().KickStrengthErrorMaxMinus - AttributesTunables.GetInstance().KickStrengthErrorMinMinus);
                float random = Random.Range(-errorMinus, errorPlus);

                accuracyModifier = 1.0f + random;
            }

            // A positive error is cut back to 1, so misses can only weaken the kick, never down
            // past KickMinAccuracy; for example chance 0.7, roll 0.85 and an error of -0.1 give
            // 0.9.
            if (accuracyModifier > 1.0f)
            {
                accuracyModifier = 1.0f;
            }
            else if (accuracyModifier < AttributesTunables.GetInstance().KickMinAccuracy)
            {
                accuracyModifier = AttributesTunables.GetInstance().KickMinAccuracy;
            }

            return accuracyModifier;
        }

        /// <summary>
        /// The goal-kick chain below repeats the kick-power steps with its own tuned bounds and no
        /// health adjustment.
        /// </summary>
        public float GetGoalKickPower()
        {
            float power = playerData.Attributes.KickingPower;
            if (power < AttributesTunables.GetInstance().MinimumGoalKickPower)
            {
                power = AttributesTunables.GetInstance().MinimumGoalKickPower;
            }
            else if (power > AttributesTunables.GetInstance().MaximumGoalKickPower)
            {
                power = AttributesTunables.GetInstance().MaximumGoalKickPower;
            }
            return power;
        }


        public float GetGoalKickPowerNormalized()
        {
            float normalized = GetGoalKickPower();
            float range = AttributesTunables.GetInstance().MaximumGoalKickPower - AttributesTunables.GetInstance().MinimumGoalKickPower;
            normalized = (normalized - AttributesTunables.GetInstance().MinimumGoalKickPower) / range;
            return normalized;
        }

        /// <summary>
        /// Example: normalized power 0.5 with modifiers 0.8 and 1.2 gives 0.8 + 0.5 × 0.4 = 1.0.
        /// </summary>
        public float GetGoalKickPowerModifier()
        {
            float result = GetGoalKickPowerNormalized();
            float range = AttributesTunables.GetInstance().MaximumGoalKickPowerModifier - AttributesTunables.GetInstance().MinimumGoalKickPowerModifier;
            result = AttributesTunables.GetInstance().MinimumGoalKickPowerModifier + result * range;
            return result;
        }
        /// <summary>
        /// Clamps the stored Kicking rating into the tuned accuracy range; normalized and modifier
        /// forms follow the same steps as kick power.
        /// </summary>
        public float GetKickAccuracy()
        {
            float accuracy = playerData.Attributes.Kicking;
            if (accuracy < AttributesTunables.GetInstance().MinimumKickAccuracy)
            {
                accuracy = AttributesTunables.GetInstance().MinimumKickAccuracy;
            }
            else if (accuracy > AttributesTunables.GetInstance().MaximumKickAccuracy)
            {
                accuracy = AttributesTunables.GetInstance().MaximumKickAccuracy;
            }

            return accuracy;
        }

        public float GetKickAccuracyNormalized()
        {
            float normalized = this.GetKickAccuracy();
            float range = AttributesTunables.GetInstance().MaximumKickAccuracy - AttributesTunables.GetInstance().MinimumKickAccuracy;
            normalized = (normalized - AttributesTunables.GetInstance().MinimumKickAccuracy) / range;
            return normalized;
        }

        public float GetKickAccuracyModifier()
        {
            float result = GetKickAccuracyNormalized();
            float range = AttributesTunables.GetInstance().MaximumKickAccuracyModifier - AttributesTunables.GetInstance().MinimumKickAccuracyModifier;
            result = AttributesTunables.GetInstance().MinimumKickAccuracyModifier + result * range;

            return result;
        }

        /// <summary>
        /// Returns a random direction offset for a kick, 0 when the accuracy roll succeeds; the
        /// success chance is interpolated by normalized kicking accuracy.
        /// </summary>
        public float GetKickDirectionAccuracy()
        {
            float normalized = GetKickAccuracyNormalized();
            float range = AttributesTunables.GetInstance().KickDirectionAccuracyChanceMax - AttributesTunables.GetInstance().KickDirectionAccuracyChanceMin;
            // With a zero chance range, the chance stays at 100, which a roll between 0 and 1
            // never exceeds, so no offset is applied.
            float chance = 100.0f;
            if (range != 0)
            {
                chance = normalized * range + AttributesTunables.GetInstance().KickDirectionAccuracyChanceMin;
            }

            float thing = 0.0f;

            float rng = Random.Range(0f, 100f) / 100.0f;
            if (chance < rng)
            {
                // Calculate as ratio between extremes
                float errorMinus = AttributesTunables.GetInstance().KickDirectionErrorMinPlus + normalized * (AttributesTunables.GetInstance().KickDirectionErrorMaxPlus - AttributesTunables.GetInstance().KickDirectionErrorMinPlus);
                float errorPlus = AttributesTunables.GetInstance().KickDirectionErrorMinMinus + normalized * (AttributesTunables.GetInstance().KickDirectionErrorMaxMinus - AttributesTunables.GetInstance().KickDirectionErrorMinMinus);
                // The lower bound here comes from the KickDirectionError Minus tunables and the
                // upper bound from the Plus tunables, each interpolated by normalized accuracy.
                thing = Random.Range(-errorPlus, errorMinus);
            }

            return thing;
        }

        /// <summary>
        /// Current top running speed: run-mode speed, reduced when exhausted, boosted for the first
        /// passline option, and finally capped at PlayerMaxSpeed.
        /// </summary>
        public float GetMaxSpeed()
        {
            float maxSpeed = this.GetRunSpeed(RunMode.Run);

            if (playerData.Attributes.Energy <= HealthTunables.GetInstance().ExhaustedRunningThreshold)
            {
                // Below the exhaustion threshold, the reduction grows as energy falls; for example
                // threshold 30, energy 15 and a tuned 40 percent give (1 - 0.5) × 40 = 20, so
                // speed is multiplied by 0.8.
                float energyThresholdPercentage = playerData.Attributes.Energy / HealthTunables.GetInstance().ExhaustedRunningThreshold;
                float speedModifier = (1f - energyThresholdPercentage) * HealthTunables.GetInstance().ExhaustedRunningSpeedPercentage;
                maxSpeed *= (100.0f - speedModifier) / 100.0f;
            }

            // A negative index means the player is not in the passline; only the player exactly
            // one slot from the head gets the multiplier.
            int passlineIndex = player.Team.Passline.GetPasslinePlayerIndex(player);
            if (passlineIndex >= 0)
            {
                int dist = Mathf.Abs(player.Team.Passline.HeadIndex - passlineIndex);

                if (dist == 1)
                {
                    maxSpeed *= PasslineTunables.GetInstance().FirstOptionAccelerationMultiplier;
                }

            }

            // Caps the result at PlayerMaxSpeed, including any boost from the passline multiplier.
            if (maxSpeed > MovementTunables.GetInstance().PlayerMaxSpeed)
            {
                maxSpeed = MovementTunables.GetInstance().PlayerMaxSpeed;
            }
            return maxSpeed;
        }

        /// <summary>
        /// Run-mode speed without the exhaustion, passline and cap adjustments of GetMaxSpeed.
        /// </summary>
        public float GetTheoreticalMaxSpeed()
        {
            return this.GetRunSpeed(RunMode.Run);
        }

        /// <summary>
        /// Shorthand for acceleration in run mode.
        /// </summary>
        public float GetAcceleration()
        {
            return this.GetAcceleration(RunMode.Run);
        }

        /// <summary>
        /// Scrum contribution: a weighted sum of weight percentage, the health-reduced scrummaging
        /// stat and strength, plus 10 for the Scrummager skill, clamped to 0–100 and then
        /// multiplied by the weight for the player's scrum position.
        /// </summary>
        public float GetScrumPower()
        {
            float power = 0.0f;

            // Integer arithmetic truncates the percentage, for example 118 × 100 / 150 = 78.
            int weightValue = (playerData.PlayerBio.Weight * 100) / AttributesTunables.GetInstance().MaxWeight;
            float scrummagingValue = GetScrumPowerStat();
            int strengthvalue = playerData.Attributes.Strength;
            int skillBonus = (DoesPlayerPossesSkill(PlayerData.PlayerSkill.Scrummager)) ? 10 : 0;

            power = ScrumTunables.GetInstance().TeamScrumStatWeightStatWeight * weightValue +
                                   ScrumTunables.GetInstance().TeamScrumStatScrummagingStatWeight * scrummagingValue +
                                   ScrumTunables.GetInstance().TeamScrumStatStrenghtStatWeight * strengthvalue +
                                   skillBonus;

            if (power > 100)
            {
                power = 100;
            }

            if (power < 0)
            {
                power = 0;
            }

            float position = 0.0f;

            // Roles outside the pack get a position weight of 0, so their scrum power is always 0.
            switch (player.Role)
            {
                case PlayerRole.BlindsideFlanker:
                case PlayerRole.OpensideFlanker:
                    position = ScrumTunables.GetInstance().TeamScrumStatFlankerPositionWeight;
                    break;

                case PlayerRole.Number4Lock:
                case PlayerRole.Number5Lock:
                    position = ScrumTunables.GetInstance().TeamScrumStatMiddlePositionWeight;
                    break;

                case PlayerRole.LooseheadProp:
                case PlayerRole.TightheadProp:
                    position = ScrumTunables.GetInstance().TeamScrumStatPropPositionWeight;
                    break;

                case PlayerRole.NumberEight:
                    position = ScrumTunables.GetInstance().TeamScrumStaNumber8PositionWeight;
                    break;

                case PlayerRole.Hooker:
                    position = ScrumTunables.GetInstance().TeamScrumStatHookerPositionWeight;
                    break;

                default:
                    position = 0;
                    break;
            }

            power *= position;

            return power;
        }

        /// <summary>
        /// Maul contribution: the weighted sum is divided by 100 and truncated to an int before the
        /// Scrummager bonus is added, then clamped to 0–100 and scaled by Health/100.
        /// </summary>
        public float GetMaulPower()
        {
            float power = 0.0f;

            MaulTunables mauls = MaulTunables.GetInstance();
            int weightValue = (playerData.PlayerBio.Weight * 100) / AttributesTunables.GetInstance().MaxWeight;
            int total = (int)(((mauls.WeightWeight * weightValue) + (mauls.ScrummagingWeight * GetScrumPowerStat()) + (mauls.StrengthWeight * playerData.Attributes.Strength)) / 100.0f);

            if (DoesPlayerPossesSkill(PlayerData.PlayerSkill.Scrummager))
            {
                total += mauls.MaulSkillBonus;
            }

            power = Mathf.Clamp((float)total, 0.0f, 100.0f);

            power *= (Health / 100.0f);

            return power;
        }

        /// <summary>
        /// The stored Rucking rating scaled by Health/100, for example 6 at 50 health gives 3; the
        /// health-penalty form from GetRucking is not used here.
        /// </summary>
        public float GetTackleeRuckContribution()
        {
            float power = playerData.Attributes.Rucking;

            power *= (Health / 100.0f);

            return power;
        }

        /// <summary>
        /// Tackling rating scaled by health, with the BallWinner bonus added afterwards so the
        /// bonus itself is not reduced by injury.
        /// </summary>
        public float GetTacklerRuckContribution()
        {
            float power = playerData.Attributes.Tackling;

            power *= (Health / 100.0f);

            if (DoesPlayerPossesSkill(PlayerData.PlayerSkill.BallWinner))
            {
                power += RuckTunables.GetInstance().TacklerBallWinnerBonus;
            }

            return power;
        }

        /// <summary>
        /// Ruck contribution from weight, rucking, strength and aggression, weighted by
        /// RuckTunables, divided by 100, truncated, clamped to 0–100 and scaled by Health/100.
        /// </summary>
        public float GetRuckerContribution()
        {
            float power = 0.0f;

            RuckTunables rucks = RuckTunables.GetInstance();
            // Weight percentage here uses RuckTunables.MaxWeight, not the AttributesTunables value
            // used by the scrum and maul calculations.
            int weightValue = (playerData.PlayerBio.Weight * 100) / rucks.MaxWeight;

            int total = (int)(((rucks.WeightWeight * weightValue) +
                              (rucks.RuckingWeight * playerData.Attributes.Rucking) +
                              (rucks.StrengthWeight * playerData.Attributes.Strength) +
                              (rucks.AggressionWeight * playerData.Attributes.Aggression)) / 100.0f);

            total = Mathf.Clamp(total, 0, 100);

            power = (float)(total) * (Health / 100.0f);

            return power;
        }

        /// <summary>
        /// Classifies Energy relative to Health, checking the tuned thresholds from highest to
        /// lowest with strict comparisons.
        /// </summary>
        public HealthLossModifier GetCurrentEnergyLevel()
        {
            HealthLossModifier modifier = HealthLossModifier.LowEnergy;

            // Example: Energy 45 and Health 60 give 0.75; with both at 0 the float division gives
            // NaN, every comparison fails and LowEnergy is returned.
            float energyPercent = playerData.Attributes.Energy / playerData.Attributes.Health;
            if (energyPercent > HealthTunables.GetInstance().VeryHighEnergy)
            {
                modifier = HealthLossModifier.VeryHighEnergy;
            }
            else if (energyPercent > HealthTunables.GetInstance().HighEnergy)
            {
                modifier = HealthLossModifier.HighEnergy;
            }
            else if (energyPercent > HealthTunables.GetInstance().MediumEnergy)
            {
                modifier = HealthLossModifier.MediumEnergy;
            }
            else
            {
                modifier = HealthLossModifier.LowEnergy;
            }

            return modifier;
        }

        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// Acceleration is a numerator speed divided by t: below run speed t is 1; otherwise t
        /// comes from the acceleration brackets, where a higher score gives a smaller t and so
        /// faster acceleration.
        /// </summary>
        public float GetAcceleration(RunMode mode)
        {
            float previousSpeed = player.MovementLogic.AnimatorForwardSpeed;

            int accelerationScore = playerData.Attributes.Acceleration;

            float t = 99;
            float currentRunSpeed = GetRunSpeed(RunMode.Run);
            // The animator's current forward speed decides which branch applies.
            if (previousSpeed < currentRunSpeed)
            {
                t = 1;

            }
            else
            {
                t = 5;
                // The first bracket the score reaches is used; scores below 40 match none and keep
                // t at 5.
                for (int i = 0; i < accelerationBlock.Length; i++)
                {
                    MovementBlock block = accelerationBlock[i];
                    if (accelerationScore >= block.MinStat)
                    {
                        int prevBlockMin = i == 0 ? 100 : accelerationBlock[i - 1].MinStat;
                        // Example: score 70 falls in the 65 bracket whose top is 75, normalized =
                        // 1 - 5/10 = 0.5, so t = 2 + (3 - 2) × 0.5 = 2.5; a score of 100 gives t =
                        // 0.
                        float normalized = 1.0f - (1.0f) * (float)(prevBlockMin - accelerationScore) / (float)(prevBlockMin - block.MinStat);

                        if (normalized < 0.0f)
                        {
                            normalized = 0.0f;
                        }
                        else if (normalized > 1.0f)
                        {
                            normalized = 1.0f;
                        }
                        t = block.Min + (block.Max - block.Min) * (1.0f - normalized);
                        break;
                    }

                }
            }

            // A near-zero t, reached at a score of 100, returns a fixed 100 so the division below
            // is never by zero.
            if (t <= 0.01f)
            {
                return 100.0f;
            }

            // If we are in sprint mode we want to calculate the delta between sprint and the current speed and use that
            // as the speed, as physically your acceleration stat can only get you up to run speed, the rest of the acceleration
            // would just be extra time using sprint mode.
            float dragOnSprint = 0;
            // In sprint mode at or above run speed, the numerator is the sprint-over-run gap,
            // floored at 0; in every other case it is the full run speed.
            if ((mode == RunMode.Sprint) && (previousSpeed >= currentRunSpeed))
            {
                dragOnSprint = GetRunSpeed(RunMode.Sprint) - currentRunSpeed;

                if (dragOnSprint < 0)
                {
                    dragOnSprint = 0;
                }
            }
            else
            {
                dragOnSprint = currentRunSpeed;
            }

            return dragOnSprint / t;
        }

        /// <summary>
        /// Looks up the sprint speed from the speed stat: higher stats within a bracket move toward
        /// its Max, and the result is clamped to 0–10.
        /// </summary>
        public float GetSprintSpeed(int speed)
        {
            float result = 0;

            for (int i = 0; i < sprintBlock.Length; i++)
            {
                MovementBlock block = sprintBlock[i];
                if (speed >= block.MinStat)
                {
                    int prevBlockMin = i == 0 ? 100 : sprintBlock[i - 1].MinStat;
                    // The product with 1.0f makes this a float division; for example speed 80
                    // falls in the 75 bracket whose top is 85, normalized = 1 - 5/10 = 0.5, and
                    // the speed is 8.5 + 0.5 × 0.5 = 8.75.
                    float normalized = 1.0f - (1.0f) * (prevBlockMin - speed) / (prevBlockMin - block.MinStat);
                    normalized = Mathf.Clamp(normalized, 0, 1);
                    result = block.Min + (block.Max - block.Min) * normalized;
                    break;
                }

            }
            // A negative stat matches no bracket and returns 0.
            return Mathf.Clamp(result, 0, 10);
        }

        /// <summary>
        /// Run speed is linear in the speed stat between PlayerMinSpeed and a max that depends on
        /// human control; walk is a fixed tuned value; sprint uses the bracket table.
        /// </summary>
        public float GetRunSpeed(RunMode mode)
        {
            float result;
            // Calculate speed based on speed rating
            int speed = playerData.Attributes.Speed;


            // Human-controlled players use a separate top speed for the run-mode interpolation.
            float max = player.IsHuman ? MovementTunables.GetInstance().HumanPlayerMaxSpeed : MovementTunables.GetInstance().PlayerMaxSpeed;


            float min = MovementTunables.GetInstance().PlayerMinSpeed;

            if (mode == RunMode.Run)
            {
                float sprintMultiplier = 1.0f;

                // Unless the ManualSprint debug flag is set, run speed is multiplied by
                // PlayerSprintMultiplier; for example min 2, max 8 and speed 75 give 6.5, then
                // 7.15 at a multiplier of 1.1, before clamping to the min–max range.
                if (!DebugFlags.GetInstance().ManualSprint)
                {
                    sprintMultiplier = MovementTunables.GetInstance().PlayerSprintMultiplier;
                }
                result = StatGetValue(speed, min, max);
                result *= sprintMultiplier;
                result = Mathf.Clamp(result, min, max);
            }
            else if (mode == RunMode.Walk)
            {
                result = MovementTunables.GetInstance().PlayerWalkSpeed;
            }
            else
            {
                // Sprint speed comes from the sprint table alone and ignores the min and max
                // above.
                result = GetSprintSpeed(speed);
            }
            // Only a negative result is replaced by PlayerMinSpeed; positive values below it are
            // kept.
            if (result < 0)
            {
                result = MovementTunables.GetInstance().PlayerMinSpeed;
            }

            return result;
        }

        /// <summary>
        /// True when any of the three skill slots is set and holds this skill's integer id; empty
        /// slots are skipped.
        /// </summary>
        public bool DoesPlayerPossesSkill(PlayerData.PlayerSkill skill)
        {
            bool ret = false;

            if( (playerData.Skill1 != null && playerData.Skill1.skillId == (int)skill) ||
                (playerData.Skill2 != null && playerData.Skill2.skillId == (int)skill) ||
                (playerData.Skill3 != null && playerData.Skill3.skillId == (int)skill) )
            {
                ret = true;
            }

            return ret;
        }
        #endregion 

        #region HELPER FUNCTIONS
        /// <summary>
        /// Linear interpolation with no clamping: stat 0 gives min, 100 gives max, and stats above
        /// 100 go past max.
        /// </summary>
        float StatGetValue(int stat, float min, float max)
        {
            float result = min;
            result += (stat / 100.0f) * (max - min);

            return result;
        }
        #endregion
    }
}
