using PELRILOR;
using UnityEngine;
using Xunit;

namespace Tests.Shared
{
	// The pitch geometry and buffer rules that movement, passing and replays rest on.
	public class UtilTests
	{
		static void Near(float expected, float actual) { Assert.InRange(actual, expected - 0.001f, expected + 0.001f); }

		[Fact]
		public void HeadingsTurnsAndUnitVectorsAgree()
		{
			Vector3 target = new Vector3(3f, 7f, -4f);
			float heading = Util.GetAngleOfVector(target);
			Vector3 unit = Util.GetUnitVectorAtAngle(heading);
			Vector3 turned = Util.RotateVectorAroundY(Vector3.forward, heading * Mathf.Rad2Deg);
			Near(0.6f, unit.x); Near(-0.8f, unit.z);
			Near(unit.x, turned.x); Near(unit.z, turned.z);

			float signed = Util.GetSignedAngleBetweenVectors(Vector3.forward, Vector3.right);
			Near(90f, signed);
			Near(1f, (Quaternion.AngleAxis(signed, Vector3.up) * Vector3.forward).x);
			Near(-Mathf.PI / 2f, Util.NormalizeAngleRadiansPiMinusPi(Mathf.PI * 1.5f));
		}

		[Fact]
		public void ScaleToRangeFollowsAReversedRangeAndClamps()
		{
			Near(0.25f, Util.ScaleToRange(70f, 80f, 40f, 0f, 1f, true));
			Near(1f, Util.ScaleToRange(0f, 80f, 40f, 0f, 1f, true));
			Near(1.5f, Util.ScaleToRange(20f, 80f, 40f, 0f, 1f, false));
		}

		[Fact]
		public void RunnerAcceleratesThenHoldsSpeed()
		{
			float finalSpeed;
			// 0 to 10 m/s at 5 m/s/s takes 2 s (10 m), then 2 s at 10 m/s.
			Near(30f, Util.GetDistanceCoveredInTime(0f, 10f, 5f, 4f, out finalSpeed));
			Near(10f, finalSpeed);
			Near(4f, Util.GetTimeToCoverDistance(0f, 10f, 5f, 30f));
			// In bands: 2 m/s/s to 4 m/s (2 s, 4 m), then 4 m/s/s to 8 m/s (1 s, 6 m), then held for 1 s.
			float[] thresholds = { 4f }, rates = { 4f };
			Near(18f, Util.GetDistanceCoveredInTime(0f, 8f, thresholds, 2f, rates, 4f, 1));
			Near(4f, Util.GetTimeToCoverDistance(0f, 8f, thresholds, 2f, rates, 18f, 1));
		}

		[Fact]
		public void CircularBufferHeadIsTheNewestAndTailTheOldest()
		{
			CircularBuffer<int> buffer = new CircularBuffer<int>(3);
			for (int i = 1; i <= 4; i++) buffer.Add(i);
			Assert.Equal(3, buffer.Count);
			Assert.Equal(4, buffer[buffer.Head]);
			Assert.Equal(2, buffer[buffer.Tail]);
		}
	}
}
