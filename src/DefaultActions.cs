using UnityEngine.InputSystem;

/// <summary>
/// The project's input actions, in the shape the Input System generates for an actions asset:
/// one map, GALREVIKInput, with the actions the scripts read.
/// </summary>
public class DefaultActions
{
    private readonly InputAction[] m_Actions;

    public DefaultActions()
    {
        GALREVIKInput = new GALREVIKInputActions();
        m_Actions = new InputAction[]
        {
            GALREVIKInput.RollPitch, GALREVIKInput.Yaw, GALREVIKInput.Thrust, GALREVIKInput.TrhustBoost,
            GALREVIKInput.Respawn, GALREVIKInput.Pause, GALREVIKInput.ClearDebris, GALREVIKInput.NextCamera,
            GALREVIKInput.PreviousCamera, GALREVIKInput.FPCamera, GALREVIKInput._3rdPCamera,
            GALREVIKInput.NewOrder, GALREVIKInput.RaceInfo, GALREVIKInput.StatsInfo, GALREVIKInput.OrderInfo
        };
    }

    public void Enable()
    {
        foreach (InputAction action in m_Actions)
        {
            action.Enable();
        }
    }

    public void Disable()
    {
        foreach (InputAction action in m_Actions)
        {
            action.Disable();
        }
    }

    // GALREVIKInput
    public GALREVIKInputActions GALREVIKInput;

    public class GALREVIKInputActions
    {
        // Values: RollPitch is a Vector2, the others are floats.
        public InputAction RollPitch = new InputAction("RollPitch");
        public InputAction Yaw = new InputAction("Yaw");
        public InputAction Thrust = new InputAction("Thrust");
        public InputAction TrhustBoost = new InputAction("TrhustBoost");
        public InputAction Respawn = new InputAction("Respawn");
        // Buttons
        public InputAction Pause = new InputAction("Pause");
        public InputAction ClearDebris = new InputAction("ClearDebris");
        public InputAction NextCamera = new InputAction("NextCamera");
        public InputAction PreviousCamera = new InputAction("PreviousCamera");
        public InputAction FPCamera = new InputAction("FPCamera");
        public InputAction _3rdPCamera = new InputAction("_3rdPCamera");
        public InputAction NewOrder = new InputAction("NewOrder");
        public InputAction RaceInfo = new InputAction("RaceInfo");
        public InputAction StatsInfo = new InputAction("StatsInfo");
        public InputAction OrderInfo = new InputAction("OrderInfo");
    }
}
