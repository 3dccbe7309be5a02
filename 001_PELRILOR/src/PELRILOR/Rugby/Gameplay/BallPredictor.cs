/*
 * Predicts where a kicked ball returns to its launch height by stepping six state values through a
 * Runge-Kutta solver: the velocity and position on each axis. Predict loads the state and stores
 * the scaled wind. It then passes itself to ODESolver.RungeKutta4 once per step, and the
 * derivatives come from the GetRightHandSide override, which uses CalculateDrag. Along the way
 * Predict records the apex and an optional point above the launch height, and it stops at landing
 * or at the step limit.
 */
using UnityEngine;
using System.Collections.Generic;

/*
      m_state:
                0 - x velocity
                1 - x position
                2 - y velocity
                3 - y position
                4 - z velocity
                5 - z position
  */


namespace PELRILOR.Rugby.Gameplay
{
    public class ImpactParams
    {
        public float HeadMass;
        public float HeadSpeed;
        public float CoefficientOfRestitution;
        public float Loft;
        public float StanceLoft;
        public Vector3 LieTrajectory;
        public float SpinAxisAngle;
        public float Yaw;
        public ImpactParams()
        { }
    }

    public class BallPredictor : ODE
    {
        private const float d = 0.6775f;//ball diameter/(2/3)
        private const float r = 0.33875f;//ball radius/(2/3)
        private const float A = 0.36050270408878715f;//Cross section area (m^2)
        private const float p = 1.2257f; //Air Pressure(kg/m^3) [Average at sea level and 15C]
        private const float u = 0.000017965f;//Dynamic viscosity of air(kg/m)

        private const float m = 0.46f; //m = Mass of a Rugby Ball (RWC)
        private float dt = 0.01f;
        private float g = Physics.gravity.y;
        private Vector3 po = Vector3.zero;
        private Vector3 vo = Vector3.zero;
        private Vector3 wo = Vector3.zero;
        private UnityEngine.Vector2 wind = UnityEngine.Vector2.zero;
        private Vector3 predictedApex = Vector2.zero;

        private float m_minLieAngleDiff = 5.0f;
        private float m_maxLieAngleDiff = 20.0f;
        private float m_maxVelocityScaleFromLieAngleDiff = 0.25f;

        private int m_sampleCount;
        private int m_castMask;
        private float m_sampleLimit;

        public List<Vector3> m_trajectory = new List<Vector3>(2000);

        public List<Vector3> Trajectory
        { get { return m_trajectory; } }

        public Vector3 PredictedApex
        {
            get
            {
                return predictedApex;
            }
        }

        public BallPredictor(int numEqns = 6)
            : base(numEqns)
        {
            // The step limit is the list's initial capacity of 2000, so Predict runs at most 2000
            // solver steps.
            m_sampleLimit = m_trajectory.Capacity;
            m_castMask = (1 << LayerMask.NameToLayer("Water")) |
                         (1 << LayerMask.NameToLayer("Terrain"));
        }


        /// <summary>
        /// The speed argument is not used, so the coefficient is the tunable value at every speed.
        /// </summary>
        private float CalculateDragCoefficient(float vSqrMag)
        {
            float k = BallTunables.GetInstance().WindDragCoefficient;
            return k;
        }

        //Wind/ Air resistance
        public Vector3 CalculateDrag(Vector3 velocity, Vector2 wind)
        {
            // Drag acts on velocity relative to the air. The wind's x maps to world x and its y to
            // world z, and there is no vertical wind.
            Vector3 vo = new Vector3(velocity.x - wind.x, velocity.y, velocity.z - wind.y);
            float vSqrMag = vo.sqrMagnitude;
            Vector3 d = Vector3.zero;
            // At zero relative speed the force stays zero, which also keeps the square root below
            // from being a zero divisor.
            if (vSqrMag > 0.0f)
            {
                if (vSqrMag <= 0.0f)
                {
                    vSqrMag = float.Epsilon;
                }
                float c = CalculateDragCoefficient(vSqrMag);
                float k = (0.5f * p * c * A) * vSqrMag;
                // The result has magnitude k and points against the relative velocity. For
                // example, relative velocity (10,0,0) and c = 0.5 give k ≈
                // 0.5·1.2257·0.5·0.3605·100 ≈ 11.05, so the force is about (-11.05,0,0).
                d = (-k / Mathf.Sqrt(vSqrMag)) * vo;
            }
            return d;
        }

        public Vector3 CalculateMagnus(Vector3 velocity, Vector3 angularVelocity)
        {
            return Vector3.zero;
        }


        /// <summary>
        /// ballPosition.y is the height at which the ball counts as landed. extraPrediction and
        /// extraPredictionTime are written only if the descending ball comes within
        /// extraPredictionHeight of that height.
        /// </summary>
        public Vector3 Predict(Vector3 ballPosition, Vector3 velocity, Vector3 angularVelocity, float timeStep, Vector2 wind, float extraPredictionHeight, ref Vector3 extraPrediction, ref float extraPredictionTime, bool bUpdateRibbon = true)
        {
            // Clears the solver's running value, so extraPredictionTime is measured from this
            // call.
            S = 0.0f;
            po = ballPosition;
            vo = velocity;
            wo = angularVelocity;
            dt = timeStep;

            // Slot order follows the layout at the top of the file: velocity in the even slots and
            // position in the odd slots.
            SetQ(vo.x, 0);
            SetQ(po.x, 1);
            SetQ(vo.y, 2);
            SetQ(po.y, 3);
            SetQ(vo.z, 4);
            SetQ(po.z, 5);

            if (bUpdateRibbon)
            {
                m_trajectory.Clear();
            }

            bool reachedGround = false;
            bool reachedExtra = false;
            Vector3 predicted = Vector3.zero;
            predictedApex = Vector3.zero;

            m_sampleCount = 0;
            // The wind is scaled once here because GetRightHandSide reads this field on every
            // solver evaluation.
            this.wind = wind * BallTunables.GetInstance().WindMultiplier;
            float[] results = new float[NumEqns * 4];
            while (reachedGround == false)
            {
                // The position before the step is kept for the apex and for the landing
                // interpolation.
                Vector3 lastPos = new Vector3(GetQ(1), GetQ(3), GetQ(5));
                ODESolver.RungeKutta4(this, dt, results, 0);
                Vector3 velTest = new Vector3(GetQ(0), GetQ(2), GetQ(4));
                // The apex is the position just before the first step whose vertical velocity is
                // zero or downward. The zero vector serves as the "not yet found" marker.
                if (predictedApex == Vector3.zero && velTest.y <= 0.0f)
                {
                    predictedApex = lastPos;
                }
                Vector3 end = ballPosition;
                // t is the launch height minus the height of the point one unit ahead of lastPos
                // along the flight direction. It is positive once that point dips below the launch
                // height.
                float t = (end.y - (lastPos + velTest.normalized).y);
                // The extra point is taken only once, on the way down, when the point one unit
                // ahead is lower than extraPredictionHeight above the launch height.
                if (!reachedExtra && velTest.y <= 0.0f && t >  -extraPredictionHeight)
                {
                    float yHeightDiff = (lastPos.y - extraPredictionHeight);
                    extraPrediction = lastPos + velTest.normalized * yHeightDiff;
                    extraPredictionTime = S;
                    reachedExtra = true;
                }
                if (t > 0.0f)
                {
                    // Moves along the flight direction from lastPos to the launch height.
                    Vector3 dir = velTest.normalized;
                    // Example: launch height 0, lastPos.y = 0.5, direction (0.6,-0.8,0) gives t =
                    // 0.3, and the step length is (0-0.5)/-0.8 = 0.625, so the predicted y is
                    // exactly 0. A flat direction keeps lastPos.
                    predicted = dir.y != 0.0f ? lastPos + dir * ((end.y - lastPos.y) / dir.y) : lastPos;
                    reachedGround = true;
                }

                m_sampleCount++;
                // If the ball never comes down within the limit, the last pre-step position is
                // returned.
                if (!reachedGround && m_sampleCount >= m_sampleLimit)
                {
                    predicted = lastPos;
                    reachedGround = true;
                }
            }
            return predicted;
        }

        //Y == up
        public override void GetRightHandSide(float s, float[] q, float[] deltaQIn, int deltaQInStart, float ds, float qScale, float[] deltaQOut, int deltaQOutStart)
        {
            // For solver stages, the velocity is the state plus the scaled partial increment.
            Vector3 velocity = new Vector3(q[0] + (qScale * deltaQIn[deltaQInStart]), q[2] + (qScale * deltaQIn[deltaQInStart + 2]), q[4] + (qScale * deltaQIn[deltaQInStart + 4]));
            Vector3 acceleration = CalculateDrag(velocity, wind);
            Vector3 acceleration2 = CalculateMagnus(velocity, wo);
            // Each output is a derivative times ds. The velocity slots get force divided by mass,
            // and the position slots get the stage velocity.
            deltaQOut[deltaQOutStart + 0] = ds * (acceleration.x + acceleration2.x) / m;
            deltaQOut[deltaQOutStart + 1] = ds * (velocity.x);
            // Gravity is added only on y. g is read from Physics.gravity when the predictor is
            // constructed.
            deltaQOut[deltaQOutStart + 2] = ds * (g + (((acceleration.y + acceleration2.y) / m)));
            deltaQOut[deltaQOutStart + 3] = ds * (velocity.y);
            deltaQOut[deltaQOutStart + 4] = ds * (acceleration.z + acceleration2.z) / m;
            deltaQOut[deltaQOutStart + 5] = ds * (velocity.z);
        }
    }
}
