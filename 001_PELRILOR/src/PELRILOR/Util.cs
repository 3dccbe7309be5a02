using System;
using System.Collections.Generic;
using UnityEngine;
using PELRILOR.Rugby;

using Random = UnityEngine.Random;

namespace PELRILOR
{
    /// <summary>
    /// Maths and scene helpers shared by the game. Angles on the pitch are measured in the XZ
    /// plane as Unity's Y rotation measures them: 0 faces +z and a quarter turn clockwise (seen
    /// from above) faces +x. The radian helpers return radians; RotateVectorAroundY and the signed
    /// angle work in degrees.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// Maps value from [oldMin, oldMax] onto [newMin, newMax] in a straight line; a reversed
        /// range (oldMin above oldMax) maps the other way round. With clamp the result stays
        /// between newMin and newMax. An empty old range gives newMin.
        /// </summary>
        public static float ScaleToRange(float value, float oldMin, float oldMax, float newMin, float newMax, bool clamp)
        {
            return newMin + (newMax - newMin) * ScaleFraction(value, oldMin, oldMax, clamp);
        }

        public static Vector3 ScaleToRange(float value, float oldMin, float oldMax, Vector3 newMin, Vector3 newMax, bool clamp)
        {
            return newMin + (newMax - newMin) * ScaleFraction(value, oldMin, oldMax, clamp);
        }

        private static float ScaleFraction(float value, float oldMin, float oldMax, bool clamp)
        {
            if (oldMax == oldMin)
            {
                return 0f;
            }

            float fraction = (value - oldMin) / (oldMax - oldMin);
            return clamp ? Mathf.Clamp01(fraction) : fraction;
        }

        /// <summary>
        /// The heading of v in the XZ plane, in radians from -PI to PI (0 along +z, PI/2 along +x).
        /// </summary>
        public static float GetAngleOfVector(Vector3 v)
        {
            return Mathf.Atan2(v.x, v.z);
        }

        /// <summary>
        /// The heading from one point to another, as GetAngleOfVector.
        /// </summary>
        public static float GetAngleToPoint(Vector3 from, Vector3 to)
        {
            return GetAngleOfVector(to - from);
        }

        /// <summary>
        /// The flat unit vector with that heading (radians).
        /// </summary>
        public static Vector3 GetUnitVectorAtAngle(float angle)
        {
            return new Vector3(Mathf.Sin(angle), 0f, Mathf.Cos(angle));
        }

        /// <summary>
        /// GetUnitVectorAtAngle, for the callers that need many of them a frame.
        /// </summary>
        public static Vector3 GetUnitVectorAtAngleFast(float angle)
        {
            return GetUnitVectorAtAngle(angle);
        }

        /// <summary>
        /// The angle brought into [0, 2 PI).
        /// </summary>
        public static float NormalizeAngleRadians(float angle)
        {
            float twoPi = Mathf.PI * 2f;
            angle %= twoPi;
            if (angle < 0f)
            {
                angle += twoPi;
            }
            return angle >= twoPi ? 0f : angle;
        }

        /// <summary>
        /// The angle brought into (-PI, PI], the shortest turn with that direction.
        /// </summary>
        public static float NormalizeAngleRadiansPiMinusPi(float angle)
        {
            angle = NormalizeAngleRadians(angle);
            return angle > Mathf.PI ? angle - Mathf.PI * 2f : angle;
        }

        /// <summary>
        /// The angle brought into (-180, 180] degrees.
        /// </summary>
        public static float NormalizeAngleDegrees180Minus180(float angle)
        {
            angle %= 360f;
            if (angle > 180f)
            {
                angle -= 360f;
            }
            else if (angle <= -180f)
            {
                angle += 360f;
            }
            return angle;
        }

        /// <summary>
        /// The unsigned angle between two vectors, in radians from 0 to PI.
        /// </summary>
        public static float GetAngleBetweenVectors(Vector3 a, Vector3 b)
        {
            return Vector3.Angle(a, b) * Mathf.Deg2Rad;
        }

        /// <summary>
        /// The turn about +y that takes a's heading to b's, in degrees from -180 to 180: positive
        /// clockwise seen from above, so Quaternion.AngleAxis(angle, Vector3.up) turns a towards b.
        /// </summary>
        public static float GetSignedAngleBetweenVectors(Vector3 a, Vector3 b)
        {
            float cross = a.z * b.x - a.x * b.z;
            float dot = a.x * b.x + a.z * b.z;
            return Mathf.Atan2(cross, dot) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// v turned about +y by degrees (clockwise seen from above).
        /// </summary>
        public static Vector3 RotateVectorAroundY(Vector3 v, float degrees)
        {
            return Quaternion.AngleAxis(degrees, Vector3.up) * v;
        }

        /// <summary>
        /// v turned about +y by the turn that takes from's heading to to's, so an offset given
        /// relative to from ends up relative to to.
        /// </summary>
        public static Vector3 RotateVectorAroundYWithOtherVector(Vector3 from, Vector3 to, Vector3 v)
        {
            return RotateVectorAroundY(v, GetSignedAngleBetweenVectors(from, to));
        }

        /// <summary>
        /// The length of a along b (b need not be a unit vector); negative when a points away.
        /// </summary>
        public static float VectorComponent(Vector3 a, Vector3 b)
        {
            return Vector3.Dot(a, b.normalized);
        }

        /// <summary>
        /// The part of a along b.
        /// </summary>
        public static Vector3 VectorProjection(Vector3 a, Vector3 b)
        {
            return Vector3.Project(a, b);
        }

        /// <summary>
        /// The part of a at right angles to b.
        /// </summary>
        public static Vector3 VectorOrthogonalProjection(Vector3 a, Vector3 b)
        {
            return a - Vector3.Project(a, b);
        }

        /// <summary>
        /// Where the lines through pointA along directionA and through pointB along directionB
        /// cross in the XZ plane (at pointA's height). False, leaving intersection alone, when the
        /// lines are parallel.
        /// </summary>
        public static bool GetIntersectionOfRaysXZ(Vector3 pointA, Vector3 directionA, Vector3 pointB, Vector3 directionB, ref Vector3 intersection)
        {
            float denominator = directionA.x * directionB.z - directionA.z * directionB.x;
            if (Mathf.Abs(denominator) < 0.000001f)
            {
                return false;
            }

            float t = ((pointB.x - pointA.x) * directionB.z - (pointB.z - pointA.z) * directionB.x) / denominator;
            intersection = new Vector3(pointA.x + directionA.x * t, pointA.y, pointA.z + directionA.z * t);
            return true;
        }

        /// <summary>
        /// The distance from point to the nearest point of the segment start-end, which goes into
        /// closest.
        /// </summary>
        public static float GetMinimumDistancePointToLineSegment(Vector3 start, Vector3 end, Vector3 point, ref Vector3 closest)
        {
            Vector3 segment = end - start;
            float lengthSquared = segment.sqrMagnitude;
            float t = lengthSquared > 0f ? Mathf.Clamp01(Vector3.Dot(point - start, segment) / lengthSquared) : 0f;
            closest = start + segment * t;
            return Vector3.Distance(point, closest);
        }

        /// <summary>
        /// The shortest distance between the segments a and b; the nearest point of each goes into
        /// closestA and closestB.
        /// </summary>
        public static float GetMinimumDistanceBetweenTwoLineSegments(Vector3 startA, Vector3 endA, Vector3 startB, Vector3 endB, ref Vector3 closestA, ref Vector3 closestB)
        {
            Vector3 d1 = endA - startA;
            Vector3 d2 = endB - startB;
            Vector3 r = startA - startB;
            float a = d1.sqrMagnitude;
            float e = d2.sqrMagnitude;
            float f = Vector3.Dot(d2, r);
            float s;
            float t;

            if (a <= 0f && e <= 0f)
            {
                s = 0f;
                t = 0f;
            }
            else if (a <= 0f)
            {
                s = 0f;
                t = Mathf.Clamp01(f / e);
            }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e <= 0f)
                {
                    t = 0f;
                    s = Mathf.Clamp01(-c / a);
                }
                else
                {
                    float b = Vector3.Dot(d1, d2);
                    float denominator = a * e - b * b;
                    s = denominator != 0f ? Mathf.Clamp01((b * f - c * e) / denominator) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f)
                    {
                        t = 0f;
                        s = Mathf.Clamp01(-c / a);
                    }
                    else if (t > 1f)
                    {
                        t = 1f;
                        s = Mathf.Clamp01((b - c) / a);
                    }
                }
            }

            closestA = startA + d1 * s;
            closestB = startB + d2 * t;
            return Vector3.Distance(closestA, closestB);
        }

        /// <summary>
        /// The distance from position to the nearest of the points (float.MaxValue for none).
        /// </summary>
        public static float GetMinimumDistance(Vector3 position, List<Vector3> points)
        {
            float minimum = float.MaxValue;
            for (int i = 0; i < points.Count; ++i)
            {
                minimum = Mathf.Min(minimum, Vector3.Distance(position, points[i]));
            }
            return minimum;
        }

        /// <summary>
        /// How far a runner goes in time when his speed moves from initialSpeed towards
        /// targetSpeed at rate metres per second per second (up or down), then holds.
        /// </summary>
        public static float GetDistanceCoveredInTime(float initialSpeed, float targetSpeed, float rate, float time)
        {
            float finalSpeed;
            return GetDistanceCoveredInTime(initialSpeed, targetSpeed, rate, time, out finalSpeed);
        }

        public static float GetDistanceCoveredInTime(float initialSpeed, float targetSpeed, float rate, float time, out float finalSpeed)
        {
            rate = Mathf.Abs(rate);
            float change = targetSpeed - initialSpeed;
            float timeToTarget = rate > 0f ? Mathf.Abs(change) / rate : float.MaxValue;

            if (time <= timeToTarget)
            {
                finalSpeed = initialSpeed + Mathf.Sign(change) * rate * time;
                if (change == 0f)
                {
                    finalSpeed = initialSpeed;
                }
                return (initialSpeed + finalSpeed) * 0.5f * time;
            }

            finalSpeed = targetSpeed;
            return (initialSpeed + targetSpeed) * 0.5f * timeToTarget + targetSpeed * (time - timeToTarget);
        }

        /// <summary>
        /// As the single-rate form, for a runner speeding up in bands: he accelerates at
        /// acceleration until his speed reaches speedThresholds[0], then at accelerations[0] until
        /// speedThresholds[1], and so on through the first thresholdCount bands, never beyond
        /// targetSpeed.
        /// </summary>
        public static float GetDistanceCoveredInTime(float initialSpeed, float targetSpeed, float[] speedThresholds, float acceleration, float[] accelerations, float time, int thresholdCount)
        {
            float finalSpeed;
            return GetDistanceCoveredInTime(initialSpeed, targetSpeed, speedThresholds, acceleration, accelerations, time, thresholdCount, out finalSpeed);
        }

        public static float GetDistanceCoveredInTime(float initialSpeed, float targetSpeed, float[] speedThresholds, float acceleration, float[] accelerations, float time, int thresholdCount, out float finalSpeed)
        {
            float distance = 0f;
            float speed = initialSpeed;
            float rate = acceleration;

            for (int band = 0; band <= thresholdCount && time > 0f; ++band)
            {
                float bandTop = band < thresholdCount ? Mathf.Min(speedThresholds[band], targetSpeed) : targetSpeed;
                if (speed < bandTop)
                {
                    float timeInBand = rate > 0f ? (bandTop - speed) / rate : float.MaxValue;
                    if (time <= timeInBand)
                    {
                        float endSpeed = speed + rate * time;
                        distance += (speed + endSpeed) * 0.5f * time;
                        finalSpeed = endSpeed;
                        return distance;
                    }
                    distance += (speed + bandTop) * 0.5f * timeInBand;
                    time -= timeInBand;
                    speed = bandTop;
                }
                if (band < thresholdCount)
                {
                    rate = accelerations[band];
                }
            }

            distance += speed * Mathf.Max(time, 0f);
            finalSpeed = speed;
            return distance;
        }

        /// <summary>
        /// How long the runner of GetDistanceCoveredInTime needs to cover distance
        /// (float.MaxValue if he never gets there).
        /// </summary>
        public static float GetTimeToCoverDistance(float initialSpeed, float targetSpeed, float rate, float distance)
        {
            rate = Mathf.Abs(rate);
            if (rate <= 0f)
            {
                return TimeForDistance(initialSpeed, 0f, distance);
            }

            float change = targetSpeed - initialSpeed;
            float timeToTarget = Mathf.Abs(change) / rate;
            float distanceToTarget = (initialSpeed + targetSpeed) * 0.5f * timeToTarget;

            if (distance <= distanceToTarget)
            {
                return TimeForDistance(initialSpeed, Mathf.Sign(change) * rate, distance);
            }

            return TimeAtSteadySpeed(timeToTarget, distance - distanceToTarget, targetSpeed);
        }

        public static float GetTimeToCoverDistance(float initialSpeed, float targetSpeed, float[] speedThresholds, float acceleration, float[] accelerations, float distance, int thresholdCount)
        {
            float time = 0f;
            float speed = initialSpeed;
            float rate = acceleration;

            for (int band = 0; band <= thresholdCount; ++band)
            {
                float bandTop = band < thresholdCount ? Mathf.Min(speedThresholds[band], targetSpeed) : targetSpeed;
                if (speed < bandTop && rate > 0f)
                {
                    float timeInBand = (bandTop - speed) / rate;
                    float distanceInBand = (speed + bandTop) * 0.5f * timeInBand;
                    if (distance <= distanceInBand)
                    {
                        return time + TimeForDistance(speed, rate, distance);
                    }
                    distance -= distanceInBand;
                    time += timeInBand;
                    speed = bandTop;
                }
                if (band < thresholdCount)
                {
                    rate = accelerations[band];
                }
            }

            return TimeAtSteadySpeed(time, distance, speed);
        }

        /// <summary>
        /// The time at which distance is covered from speed v0 with constant acceleration a (the
        /// first root of v0 t + a t^2 / 2 = distance).
        /// </summary>
        private static float TimeForDistance(float v0, float a, float distance)
        {
            if (Mathf.Abs(a) < 0.000001f)
            {
                return v0 > 0f ? distance / v0 : float.MaxValue;
            }

            float discriminant = v0 * v0 + 2f * a * distance;
            if (discriminant < 0f)
            {
                return float.MaxValue;
            }
            return (-v0 + Mathf.Sqrt(discriminant)) / a;
        }

        private static float TimeAtSteadySpeed(float timeSoFar, float distance, float speed)
        {
            if (distance <= 0f)
            {
                return timeSoFar;
            }
            return speed > 0f ? timeSoFar + distance / speed : float.MaxValue;
        }

        /// <summary>
        /// The constant acceleration that covers distance in time from initialSpeed.
        /// </summary>
        public static float GetAccelerationToCoverDistanceInTime(float distance, float initialSpeed, float time)
        {
            return 2f * (distance - initialSpeed * time) / (time * time);
        }

        /// <summary>
        /// A half's length in game minutes.
        /// </summary>
        public static float GetHalfTimeMinutes(GameSettings.HalfLength halfLength)
        {
            switch (halfLength)
            {
                case GameSettings.HalfLength.HALF_LENGTH_THIRTY_SECOND:
                    return 0.5f;
                case GameSettings.HalfLength.HALF_LENGTH_TEN_MINUTES:
                    return 10f;
                case GameSettings.HalfLength.HALF_LENGTH_TWENTY_MINUTES:
                    return 20f;
                case GameSettings.HalfLength.HALF_LENGTH_FOURTY_MINUTES:
                    return 40f;
                default:
                    return 5f;
            }
        }

        public static bool GetRandomBool()
        {
            return Random.Range(0, 2) == 0;
        }

        /// <summary>
        /// A random value of the enum between the two values given, both included.
        /// </summary>
        public static T GetRandomEnumRange<T>(int min, int max)
        {
            return (T)Enum.ToObject(typeof(T), Random.Range(min, max + 1));
        }

        /// <summary>
        /// Each component drawn between min's and max's.
        /// </summary>
        public static Vector3 GetRandomVector3InRange(Vector3 min, Vector3 max)
        {
            return new Vector3(Random.Range(min.x, max.x), Random.Range(min.y, max.y), Random.Range(min.z, max.z));
        }

        /// <summary>
        /// Puts the object and everything under it on the layer.
        /// </summary>
        public static void SetLayerForChildren(GameObject root, int layer)
        {
            root.layer = layer;
            foreach (Transform child in root.transform)
            {
                SetLayerForChildren(child.gameObject, layer);
            }
        }

        /// <summary>
        /// The first transform named name under parent, searching depth first; null when there is
        /// none.
        /// </summary>
        public static Transform FindChildRecursive(Transform parent, string name)
        {
            foreach (Transform child in parent)
            {
                if (child.name == name)
                {
                    return child;
                }

                Transform found = FindChildRecursive(child, name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The root of a player model's skinned geometry: the transform named "Deform" under it.
        /// </summary>
        public static Transform GetDeformRoot(GameObject playerObject)
        {
            return FindChildRecursive(playerObject.transform, "Deform");
        }

        /// <summary>
        /// The child of the deform root holding one level of detail: its name ends in "_Lod" and
        /// the level number. Null when the model has no such level.
        /// </summary>
        public static Transform GetLODRoot(Transform deformRoot, int lod)
        {
            string suffix = "_Lod" + lod;
            foreach (Transform child in deformRoot)
            {
                if (child.name.EndsWith(suffix))
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary>
        /// Puts the object on the "Shadow" layer, the one the shadow camera renders, if the
        /// project has that layer.
        /// </summary>
        public static void AddToShadowLayer(GameObject shadowObject)
        {
            int layer = LayerMask.NameToLayer("Shadow");
            if (layer >= 0)
            {
                shadowObject.layer = layer;
            }
        }

        /// <summary>
        /// The camera that draws the UI (the one carrying the UICamera component), or null.
        /// </summary>
        public static Camera FindUICamera()
        {
            UICamera uiCamera = UnityEngine.Object.FindObjectOfType<UICamera>();
            return uiCamera != null ? uiCamera.GetComponent<Camera>() : null;
        }

        public static CameraManager FindCameraManager()
        {
            return UnityEngine.Object.FindObjectOfType<CameraManager>();
        }

        /// <summary>
        /// IMGUI text with a one-pixel outline: the text drawn in outlineColor around the spot,
        /// then in the style's own colour on top. Call from OnGUI.
        /// </summary>
        public static void DrawOutline(Rect position, string text, GUIStyle style, Color outlineColor)
        {
            Color textColor = style.normal.textColor;
            style.normal.textColor = outlineColor;
            GUI.Label(new Rect(position.x - 1, position.y, position.width, position.height), text, style);
            GUI.Label(new Rect(position.x + 1, position.y, position.width, position.height), text, style);
            GUI.Label(new Rect(position.x, position.y - 1, position.width, position.height), text, style);
            GUI.Label(new Rect(position.x, position.y + 1, position.width, position.height), text, style);
            style.normal.textColor = textColor;
            GUI.Label(position, text, style);
        }
    }
}
