// Input action wrapper in the shape the Input System generates from the project's input actions:
// one map per action group, with the actions, bindings and Enable/Disable per map.
using System;
using UnityEngine.InputSystem;

public partial class @PlayerInput : IDisposable
{
    /// <summary>
    /// Builds the three maps and their bindings in code. Maps start disabled, so callers must call
    /// Enable on the map they need.
    /// </summary>
    public @PlayerInput()
    {
        // PlayerControls
        m_PlayerControls = new InputActionMap("PlayerControls");
        // PassThrough passes every change of the composite's value on at once. The 2DVector
        // composite turns W, S, A and D into a single vector.
        m_PlayerControls_Movement = m_PlayerControls.AddAction("Movement", InputActionType.PassThrough);
        m_PlayerControls_Movement.AddCompositeBinding("2DVector")
            .With("Up", "<Keyboard>/w").With("Down", "<Keyboard>/s").With("Left", "<Keyboard>/a").With("Right", "<Keyboard>/d");
        // Every weapon key and the attack action is a Button bound to a single control.
        m_PlayerControls_NextWeapon = m_PlayerControls.AddAction("NextWeapon", InputActionType.Button, "<Keyboard>/space");
        m_PlayerControls_Weapon1 = m_PlayerControls.AddAction("Weapon1", InputActionType.Button, "<Keyboard>/1");
        m_PlayerControls_Weapon2 = m_PlayerControls.AddAction("Weapon2", InputActionType.Button, "<Keyboard>/2");
        m_PlayerControls_Weapon3 = m_PlayerControls.AddAction("Weapon3", InputActionType.Button, "<Keyboard>/3");
        m_PlayerControls_Weapon4 = m_PlayerControls.AddAction("Weapon4", InputActionType.Button, "<Keyboard>/4");
        m_PlayerControls_Weapon5 = m_PlayerControls.AddAction("Weapon5", InputActionType.Button, "<Keyboard>/5");
        m_PlayerControls_Weapon6 = m_PlayerControls.AddAction("Weapon6", InputActionType.Button, "<Keyboard>/6");
        m_PlayerControls_Attack = m_PlayerControls.AddAction("Attack", InputActionType.Button, "<Mouse>/leftButton");
        // DesignerControls
        m_DesignerControls = new InputActionMap("DesignerControls");
        m_DesignerControls_CameraYaw = m_DesignerControls.AddAction("CameraYaw", InputActionType.PassThrough);
        // The 1DAxis composite yields -1 while Q is held and +1 while E is held; pitch below does
        // the same with F and R.
        m_DesignerControls_CameraYaw.AddCompositeBinding("1DAxis").With("Negative", "<Keyboard>/q").With("Positive", "<Keyboard>/e");
        m_DesignerControls_CameraPitch = m_DesignerControls.AddAction("CameraPitch", InputActionType.PassThrough);
        m_DesignerControls_CameraPitch.AddCompositeBinding("1DAxis").With("Negative", "<Keyboard>/f").With("Positive", "<Keyboard>/r");
        // SaveMenu
        m_SaveMenu = new InputActionMap("SaveMenu");
        m_SaveMenu_OpenMenu = m_SaveMenu.AddAction("OpenMenu", InputActionType.Button, "<Keyboard>/escape");
    }

    /// <summary>
    /// Dispose only disables the three maps.
    /// </summary>
    public void Dispose()
    {
        m_PlayerControls.Disable();
        m_DesignerControls.Disable();
        m_SaveMenu.Disable();
    }

    // PlayerControls
    private readonly InputActionMap m_PlayerControls;
    private readonly InputAction m_PlayerControls_Movement;
    private readonly InputAction m_PlayerControls_NextWeapon;
    private readonly InputAction m_PlayerControls_Weapon1;
    private readonly InputAction m_PlayerControls_Weapon2;
    private readonly InputAction m_PlayerControls_Weapon3;
    private readonly InputAction m_PlayerControls_Weapon4;
    private readonly InputAction m_PlayerControls_Weapon5;
    private readonly InputAction m_PlayerControls_Weapon6;
    private readonly InputAction m_PlayerControls_Attack;
    /// <summary>
    /// This struct only holds a reference to the wrapper. Each accessor builds a fresh copy, and
    /// all copies share the same actions and map.
    /// </summary>
    public struct PlayerControlsActions
    {
        private @PlayerInput m_Wrapper;
        public PlayerControlsActions(@PlayerInput wrapper) { m_Wrapper = wrapper; }
        public InputAction @Movement => m_Wrapper.m_PlayerControls_Movement;
        public InputAction @NextWeapon => m_Wrapper.m_PlayerControls_NextWeapon;
        public InputAction @Weapon1 => m_Wrapper.m_PlayerControls_Weapon1;
        public InputAction @Weapon2 => m_Wrapper.m_PlayerControls_Weapon2;
        public InputAction @Weapon3 => m_Wrapper.m_PlayerControls_Weapon3;
        public InputAction @Weapon4 => m_Wrapper.m_PlayerControls_Weapon4;
        public InputAction @Weapon5 => m_Wrapper.m_PlayerControls_Weapon5;
        public InputAction @Weapon6 => m_Wrapper.m_PlayerControls_Weapon6;
        public InputAction @Attack => m_Wrapper.m_PlayerControls_Attack;
        public InputActionMap Get() { return m_Wrapper.m_PlayerControls; }
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
        /// <summary>
        /// Reflects the map's state, so Enable or Disable called through any copy shows up in all
        /// of them.
        /// </summary>
        public bool enabled => Get().enabled;
    }
    /// <summary>
    /// Cheap to call repeatedly: it only wraps this instance.
    /// </summary>
    public PlayerControlsActions @PlayerControls => new PlayerControlsActions(this);

    // DesignerControls
    private readonly InputActionMap m_DesignerControls;
    private readonly InputAction m_DesignerControls_CameraYaw;
    private readonly InputAction m_DesignerControls_CameraPitch;
    public struct DesignerControlsActions
    {
        private @PlayerInput m_Wrapper;
        public DesignerControlsActions(@PlayerInput wrapper) { m_Wrapper = wrapper; }
        public InputAction @CameraYaw => m_Wrapper.m_DesignerControls_CameraYaw;
        public InputAction @CameraPitch => m_Wrapper.m_DesignerControls_CameraPitch;
        public InputActionMap Get() { return m_Wrapper.m_DesignerControls; }
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
        public bool enabled => Get().enabled;
    }
    /// <summary>
    /// Designer camera controls are a separate map, so they can be enabled apart from gameplay
    /// input.
    /// </summary>
    public DesignerControlsActions @DesignerControls => new DesignerControlsActions(this);

    // SaveMenu
    private readonly InputActionMap m_SaveMenu;
    /// <summary>
    /// Escape is the only action in the SaveMenu map.
    /// </summary>
    private readonly InputAction m_SaveMenu_OpenMenu;
    public struct SaveMenuActions
    {
        private @PlayerInput m_Wrapper;
        public SaveMenuActions(@PlayerInput wrapper) { m_Wrapper = wrapper; }
        public InputAction @OpenMenu => m_Wrapper.m_SaveMenu_OpenMenu;
        public InputActionMap Get() { return m_Wrapper.m_SaveMenu; }
        public void Enable() { Get().Enable(); }
        public void Disable() { Get().Disable(); }
        public bool enabled => Get().enabled;
    }
    /// <summary>
    /// Same wrapper pattern as PlayerControls, for the SaveMenu map.
    /// </summary>
    public SaveMenuActions @SaveMenu => new SaveMenuActions(this);
}
