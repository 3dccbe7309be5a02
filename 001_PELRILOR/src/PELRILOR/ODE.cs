/*
 * Integrates a system of first-order equations: an ODE subclass holds the independent variable S
 * and the state array q and supplies increments through GetRightHandSide, while
 * ODESolver.RungeKutta4 advances both by one step ds, writing the new state straight into the
 * array GetAllQ returns.
 */
using UnityEngine;

namespace PELRILOR
{
  public abstract class ODE
	{
		private int numEqns;
        private float[] q;

        private float s;

		public ODE(int numEqns)
		{
            this.numEqns = numEqns;
            this.q = new float[numEqns];
		}

        public int NumEqns
        {
            get { return numEqns; }
        }

        public float S
        {
            get { return s; }
            set { s = value; }
        }

        public float GetQ(int index)
        {
            return this.q[index];
        }

        public void SetQ(float value, int index)
        {
            this.q[index] = value;
        }

        public float[] GetAllQ()
        {
            return this.q;
        }

        public abstract void GetRightHandSide(float s, float[] q, float[] deltaQIn, int deltaQInStart, float ds, float qScale, float[] deltaQOut, int deltaQOutStart);
	}

    public class ODESolver
    {
        public static void RungeKutta4(ODE ode, float ds, float[] buffer, int bufferStart)
        {
            int i;
            int numEqns = ode.NumEqns;

            // Each of the four stages needs its own numEqns slots: with 3 equations and
            // bufferStart 2 the buffer must hold at least 14 floats.
            if (bufferStart + 4 * numEqns > buffer.Length)
            {
                throw new System.ArgumentException("buffer too small", "buffer");
            }

            float s = ode.S;
            float[] q = ode.GetAllQ();

            int deltaQ1Start = bufferStart;
            int deltaQ2Start = bufferStart + numEqns;
            int deltaQ3Start = deltaQ2Start + numEqns;
            int deltaQ4Start = deltaQ3Start + numEqns;

            // The stages pass times s, s+ds/2, s+ds/2 and s+ds with scales 0, 0.5, 0.5 and 1 on
            // the previous stage's slot; the first stage reads q itself with scale 0.
            ode.GetRightHandSide(s, q, q, 0, ds, 0.0f, buffer, deltaQ1Start);
            ode.GetRightHandSide(s + 0.5f * ds, q, buffer, deltaQ1Start, ds, 0.5f, buffer, deltaQ2Start);
            ode.GetRightHandSide(s + 0.5f * ds, q, buffer, deltaQ2Start, ds, 0.5f, buffer, deltaQ3Start);
            ode.GetRightHandSide(s + ds, q, buffer, deltaQ3Start, ds, 1.0f, buffer, deltaQ4Start);

            ode.S = s + ds;

            for (i = 0; i < numEqns; ++i)
            {
                // Weighted average (d1 + 2·d2 + 2·d3 + d4) / 6; stage values are added without
                // multiplying by ds, so each must already be an increment over ds.
                q[i] = q[i] + (buffer[deltaQ1Start + i] + 2.0f * (buffer[deltaQ2Start + i] + buffer[deltaQ3Start + i]) + buffer[deltaQ4Start + i]) / 6.0f;
            }
        }

        /// <summary>
        /// Allocates a fresh 4·NumEqns buffer on every call; the four-argument overload lets
        /// callers reuse one.
        /// </summary>
        public static void RungeKutta4(ODE ode, float ds)
        {
            RungeKutta4(ode, ds, new float[ode.NumEqns * 4], 0);
        }
    };
}
