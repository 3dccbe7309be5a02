// A plain stand-in for the ManagedSteam sign-in and stats service, not the real one: it talks to
// no network and no client. Initialize always succeeds and makes a local Instance that records the
// rich presence and achievements it is given (the game also copes with a failed Initialize, which
// it catches, and with a null Instance). Shutdown and ReleaseManagedResources drop the Instance.
namespace ManagedSteam
{
	public class Steam
	{
		public static Steam Instance { get; private set; }

		public Friends Friends { get; private set; }
		public Stats Stats { get; private set; }

		Steam()
		{
			Friends = new Friends();
			Stats = new Stats();
		}

		public static Steam Initialize()
		{
			if (Instance == null)
			{
				Instance = new Steam();
			}
			return Instance;
		}

		/// <summary>Runs the service's callbacks: there are none here.</summary>
		public void Update()
		{
		}

		public void Shutdown()
		{
			ReleaseManagedResources();
		}

		public void ReleaseManagedResources()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}
	}
}
