namespace InControl
{
    using UnityEngine;

    /// <summary>
    /// Player-two keyboard profile. Its keys must not overlap Keyboard 1, so both players can share
    /// one keyboard.
    /// </summary>
    public class GamepadEmu2 : UnityInputDeviceProfile
    {
        public GamepadEmu2()
        {
            this.Name = "Keyboard 2";
            this.Meta = "A simple keyboard profile appropriate for platformers and such.";
            this.SupportedPlatforms = new string[] { "Windows", "Mac", "Linux" };
            this.Sensitivity = 1f;
            this.LowerDeadZone = 0f;
            // U, O, Z and P act as Action1 to Action4, keeping the gamepad face-button handles.
            this.ButtonMappings = new InputControlMapping[] { new InputControlMapping { Handle = "A Key", Target = InputControlType.Action1, Source = UnityInputDeviceProfile.KeyCodeButton(new KeyCode[] { KeyCode.U }) }, new InputControlMapping { Handle = "B Key", Target = InputControlType.Action2, Source = UnityInputDeviceProfile.KeyCodeButton(new KeyCode[] { KeyCode.O }) }, new InputControlMapping { Handle = "X Key", Target = InputControlType.Action3, Source = UnityInputDeviceProfile.KeyCodeButton(new KeyCode[] { KeyCode.Z }) }, new InputControlMapping { Handle = "Y Key", Target = InputControlType.Action4, Source = UnityInputDeviceProfile.KeyCodeButton(new KeyCode[] { KeyCode.P }) } };
            this.AnalogMappings = new InputControlMapping[] { new InputControlMapping { Handle = "Arrow Keys X", Target = InputControlType.LeftStickX, Source = UnityInputDeviceProfile.KeyCodeAxis(new KeyCode[] { KeyCode.J, KeyCode.L }) }, new InputControlMapping { Handle = "Arrow Keys Y", Target = InputControlType.LeftStickY, Source = UnityInputDeviceProfile.KeyCodeAxis(new KeyCode[] { KeyCode.K, KeyCode.I }) } };
        }
    }
}
