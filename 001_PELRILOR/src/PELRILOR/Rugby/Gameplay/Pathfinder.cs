/*
 * Bends a move vector around circular obstructions and returns a speed factor for how much of the
 * original motion survives. `AdjustMoveVectorToMissObstruction` handles one obstruction, covering
 * a mover both outside its avoid radius and already inside it. The optional obstacle memories keep
 * the chosen side the same from one call to the next. `AdjustMoveVectorToGoalposts` runs each
 * nearby goalpost through that method and merges the speed factors with `CombineRelativeSpeed`.
 */
using UnityEngine;
using System.Diagnostics;

namespace PELRILOR.Rugby.Gameplay
{
    using Debug = UnityEngine.Debug;

    public static class Pathfinder
    {
        /// <summary>
        /// `AvoidRatioFull` is the fraction of the avoid radius beyond which the escape cone is
        /// fully open at π/2. `AvoidRatioMin` is the cone's half-angle at the obstruction's centre.
        /// </summary>
        private const float AvoidRatioFull = 0.5f;
        private const float AvoidRatioMin = 0.0f;
        /// <summary>
        /// Relative speeds below `ObstacleRelativeMaxEffectSpeed` are scaled into 0–1 by dividing
        /// by it; higher values count as 1. For example, with a limit of 0.8, a relative speed of
        /// 0.4 becomes 0.5. The product is floored at `ObstacleMinimumRelativeSpeed`, and the
        /// tiny-limit guard avoids dividing by zero.
        /// </summary>
        public static float CombineRelativeSpeed(float currentSpeed, float relativeSpeed)
        {
            float minSpeedHere = PathfindingTunables.GetInstance().ObstacleRelativeMaxEffectSpeed;
            if (relativeSpeed < minSpeedHere && minSpeedHere > 0.0001f)
            {
                relativeSpeed = relativeSpeed / minSpeedHere;
            }
            else
            {
                relativeSpeed = 1.0f;
            }

            return Mathf.Max(currentSpeed * relativeSpeed, PathfindingTunables.GetInstance().ObstacleMinimumRelativeSpeed);
        }

        public static bool IsFormationObstruction(ObstructionObjectType obstruction)
        {
            switch (obstruction)
            {
                case ObstructionObjectType.Ruck:
                case ObstructionObjectType.Maul:
                case ObstructionObjectType.Scrum:
                case ObstructionObjectType.DynamicFormation:
                    return true;
                default:
                    return false;
            }
        }

        // if we detect an object that collides with our move target then recompute it to avoid the object by a small radius
        public static bool AdjustMoveVectorToMissObstruction(Vector3 position, PlayerPathfinder.PlayerObstacleData playerMemory, PlayerPathfinder.PlayerObstacleData opponentMemory, Vector3 moveVector, Obstruction avoidMe, Vector3 finishPosition, bool ignoreFinish, out Vector3 newMove, out Vector3 newFinish, out float relativeSpeed)
        {
            bool playerMemexists = (playerMemory != null);
            bool opponentMemexists = (opponentMemory != null);
            // All outputs start as "no change", so every false return leaves the move, the finish
            // and the speed untouched.
            relativeSpeed = 1.0f;
            newFinish = finishPosition;
            newMove = moveVector;

            float angleBetween = 0.0f;
            float angleAvoidObjectStart = 0.0f;
            float angleToAvoidObject = 0.0f;
            float avoidRadius = avoidMe.GetContactRadius();

            Vector3 thatObjectPosition = avoidMe.GetPosition();
            Vector3 directionToObject = thatObjectPosition - position;
            float distanceToObject = directionToObject.magnitude;

            float direction = Util.GetAngleOfVector(newMove);

            // Only moving obstructions get this range test. Closing speed is mapped from -8..8
            // onto 0..1 to blend between the minimum and the full influence radius; for example, a
            // closing speed of 0 gives the midpoint radius. Beyond that radius, nothing is
            // avoided.
            if (Mathf.Abs(avoidMe.GetForwardSpeed()) > 0.0001f)
            {
                float closingSpeed = -avoidMe.GetForwardSpeed() * Util.VectorComponent(avoidMe.GetMoveVector(), directionToObject);
                float closingSpeedAlpha = Mathf.Clamp(closingSpeed + 8.0f, 0.0f, 16.0f) / 16.0f;
                float influenceRadius = Mathf.Lerp(avoidMe.GetMinimumInfluenceRadius(), avoidMe.GetInfluenceRadius(), closingSpeedAlpha);
                if (distanceToObject > influenceRadius)
                {
                    return false;
                }
            }

            if (!ignoreFinish)
            {
                // If the finish, projected onto the line to the obstruction, lies before the near
                // edge of the obstruction, the mover stops short of it and no avoidance is needed.
                Vector3 relativeFinish = finishPosition - position;
                float finishComponent = Util.VectorComponent(relativeFinish, directionToObject);
                if (finishComponent < distanceToObject - avoidRadius)
                {
                    return false;
                }
                Vector3 finishToObject = finishPosition - thatObjectPosition;
                float finishDistanceToObject = finishToObject.magnitude;

                if (finishDistanceToObject < avoidRadius)
                {
                    // If we are a formation skip us.
                    if (IsFormationObstruction(avoidMe.GetObstructionType()))
                    {
                        return false;                        
                    }
                    // adjust the finish location slightly
                    newFinish = (avoidRadius / finishDistanceToObject) * finishToObject + thatObjectPosition;
                }
            }

            // Already inside the radius: the heading is limited to a cone around the direction
            // straight away from the centre. The cone is 0 at the centre, so the mover heads
            // directly out, and widens to π/2, sideways along the edge, from half the radius
            // outward.
            if (distanceToObject < avoidRadius)
            {
                float dangerAlpha = distanceToObject / avoidRadius;
                dangerAlpha = Mathf.Clamp01(dangerAlpha / AvoidRatioFull);
                float angularRadius = Mathf.Lerp(AvoidRatioMin, Mathf.PI / 2f, dangerAlpha)
;
                float radiusAngle = Util.GetAngleOfVector(-directionToObject);
                float angleToEncircle = Util.NormalizeAngleRadiansPiMinusPi(direction - radiusAngle);
                if (angularRadius < Mathf.Abs(angleToEncircle))
                {
                    float avoidDirection;
                    // A remembered exit side is reused; otherwise the side is the one the current
                    // heading already leans toward.
                    if (playerMemexists && playerMemory.ExitSet)
                    {
                        avoidDirection = playerMemory.ExitDirection;
                    }
                    else
                    {
                        avoidDirection = Mathf.Sign(angleToEncircle);
                    }
                    direction = radiusAngle + angularRadius * avoidDirection * 1.0f;

                    if (playerMemexists)
                    {
                        playerMemory.ExitDirection = avoidDirection;
                    }
                }
                else if (playerMemexists)
                {
                    playerMemory.ExitSet = false;
                }
                newMove = Util.GetUnitVectorAtAngle(direction);
                // The speed factor is the cosine between the new and old headings, so turning away
                // from the intended direction slows the mover.
                relativeSpeed = Vector3.Dot(newMove, moveVector.normalized);
                return true;
            }

            // Outside the radius: `angleBetween` is the half-angle of the cone of headings that
            // would hit the circle, and `extremeAngle` is the steering angle used to pass it. For
            // example, a radius of 1 at distance 2 gives a cone of 30° and a steer of 45° off the
            // centre line.
            angleBetween = Mathf.Asin(avoidRadius / distanceToObject);
            float extremeAngle = Mathf.Atan2(avoidRadius, distanceToObject - avoidRadius);
            angleAvoidObjectStart = Util.GetAngleOfVector(directionToObject);
            angleToAvoidObject = Util.NormalizeAngleRadiansPiMinusPi(direction - angleAvoidObjectStart);
            if (angleBetween > Mathf.Abs(angleToAvoidObject))
            {
                float avoidDirection;
                // The side is taken from the opponent's memory first, then the player's own, then
                // the side the heading already leans toward, so repeated calls keep passing on the
                // same side.
                if (opponentMemexists && opponentMemory.AvoidanceSet)
                {
                    avoidDirection = opponentMemory.AvoidanceDirection;
                }
                else if (playerMemexists && playerMemory.AvoidanceSet)
                {
                    avoidDirection = playerMemory.AvoidanceDirection;
                }
                else
                {
                    avoidDirection = Mathf.Sign(angleToAvoidObject);
                }
                direction = angleAvoidObjectStart + extremeAngle * avoidDirection;

                // The original move is projected onto the new heading, so the speed factor is the
                // fraction of it kept along that heading.
                newMove = Util.VectorProjection(moveVector, Util.GetUnitVectorAtAngle(direction));
                relativeSpeed = newMove.magnitude / moveVector.magnitude;

                if (playerMemexists)
                {
                    playerMemory.AvoidanceDirection = avoidDirection;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Each of the four goalpost obstructions whose influence radius contains the player bends
        /// the move vector produced by the previous one. Finish positions and memories are ignored,
        /// and the speed factors are merged one after another.
        /// </summary>
        public static void AdjustMoveVectorToGoalposts(Player player, Vector3 moveVector, out Vector3 newMoveVector, out float relativeSpeed)
        {
            // rectify direction towards goal so no clipping through post
            relativeSpeed = 1.0f;
            newMoveVector = moveVector;
            float avoidPostsSpeed = 1.0f;
            Vector3 finish = Vector3.zero;

            Vector3 playerPosition = player.Position;
            for (int i = 0; i < 4; i++)
            {
                if (Vector3.Distance(playerPosition, FieldConstants.Structures.GoalPostObstructions[i].GetPosition()) < FieldConstants.Structures.GoalPostObstructions[i].GetInfluenceRadius())
                {
                    AdjustMoveVectorToMissObstruction(playerPosition, null, null, newMoveVector, FieldConstants.Structures.GoalPostObstructions[i], Vector3.zero, true, out newMoveVector, out finish, out avoidPostsSpeed);
                    relativeSpeed = CombineRelativeSpeed(relativeSpeed, avoidPostsSpeed);
                }
            }
        }
    }
}
