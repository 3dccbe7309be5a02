/*
 * Holds one lazily created manager that sets up game input and turns controller connection changes
 * into PeripheralStatusChanged events. GetInstance returns null until Create has run. Init then
 * creates the GameInput singleton and gives it the factory's gamepad device, and
 * ConfigureGamePeripherals registers the callback that fires events through GameEventManager.
 * SimulateControllerStateChange fires the same event for controller index 0 with no device change.
 */
namespace PELRILOR.Rugby
{
  public sealed class PeripheralManager
  {
    private static PeripheralManager instance;

    private bool isInitialized = false;

    private PeripheralManager() { }

    public static void Create()
    {
      if (instance == null)
      {
        instance = new PeripheralManager();
      }
    }

    public static void Destroy()
    {
      if (instance != null)
      {
        instance = null;
      }
    }

    public static bool DoesExist()
    {
      return instance == null ? false : true;
    }

    public static PeripheralManager GetInstance()
    {
      return instance;
    }

    public void Init()
    {
      if (!isInitialized)
      {
        // The flag is set before the setup work, so a second Init call skips creating GameInput
        // and reassigning the controller.
        isInitialized = true;
        var factory = InputLib.GamePadDeviceFactory.GetInstance();
        MonoSingleton<InputLib.GameInput>.Instantiate();

        InputLib.GameInput.Controller = factory.GamePadDevice;
      }
    }

    public void ConfigureGamePeripherals()
    {
      InputLib.GameInput.RegisterDeviceChangedCallback(OnPeripheralStatusChanged);
    }

    public void SimulateControllerStateChange(bool isConnected)
    {
      GameEvents.PeripheralStatusChanged evt = new GameEvents.PeripheralStatusChanged();
      evt.PeripheralIndex = new SystemControllerIndex(0);
      evt.IsConnected = isConnected;

      GameEventManager.Instance.FireEvent(evt);
    }

    private void OnPeripheralStatusChanged(int index, bool isConnected)
    {
      GameEvents.PeripheralStatusChanged evt = new GameEvents.PeripheralStatusChanged();
      evt.PeripheralIndex = new SystemControllerIndex(index);
      evt.IsConnected = isConnected;

      GameEventManager.Instance.FireEvent(evt);
    }
  }
}
