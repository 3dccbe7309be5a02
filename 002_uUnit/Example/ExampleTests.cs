using System;
using uUnit;

namespace Example
{
	[TestFixture]
	public class ExampleTests
	{
		[Test]
		public void AddsUp()
		{
			Assert.AreEqual(4, 2 + 2);
		}

		[Test]
		public void FailsOnPurpose()
		{
			// Fails on every run, so the results always show one failure.
			Assert.Fail("This test fails to show a failure.");
		}

		[Test, Ignore("Shows an ignored test.")]
		public void Ignored()
		{
		}

		/// <summary>
		/// Passes only because the body throws exactly the expected type.
		/// </summary>
		[Test, ExpectedException(typeof(InvalidOperationException), "InvalidOperationException was expected.")]
		public void ThrowsWhatItExpects()
		{
			throw new InvalidOperationException();
		}
	}
}
