/*
 * Keyboard profile that emulates a gamepad: Q, E, R and T feed Action1 to Action4, A with D drives
 * the left stick's X axis and S with W its Y axis. Sensitivity 1 and a zero lower dead zone pass
 * key input through unscaled. None of its keys overlap the second keyboard profile's, so both can
 * be used on one keyboard together.
 */
namespace InControl
{
    using UnityEngine;

    public class GamepadEmu1 : UnityInputDeviceProfile
    {
        public GamepadEmu1()
        {
            this.Name = "Keyboard 1";
            this.Meta = "A simple keyboard profile appropriate for platformers and such.";
            this.SupportedPlatforms = new string[] { "Windows", "Mac", "Linux" };
            this.Sensitivity = 1f;
            this.LowerDeadZone = 0f;
            this.ButtonMappings = new InputControlMapping[] { new InputControlMapping { Handle = "A Key", Target = InputControlType.Action1, Source = UnityInputDeviceProfile.KeyCodeButton(new KeyCode[] { KeyCode.Q }) }, new InputControlMapping { Handle = "B Key", Target = InputControlType.Action2, Source = UnityInputDeviceProfile.KeyCodeButton(new KeyCode[] { KeyCode.E }) }, new InputControlMapping { Handle = "X Key", Target = InputControlType.Action3, Source = UnityInputDeviceProfile.KeyCodeButton(new KeyCode[] { KeyCode.R }) }, new InputControlMapping { Handle = "Y Key", Target = InputControlType.Action4, Source = UnityInputDeviceProfile.KeyCodeButton(new KeyCode[] { KeyCode.T }) } };
            this.AnalogMappings = new InputControlMapping[] { new InputControlMapping { Handle = "Arrow Keys X", Target = InputControlType.LeftStickX, Source = UnityInputDeviceProfile.KeyCodeAxis(new KeyCode[] { KeyCode.A, KeyCode.D }) }, new InputControlMapping { Handle = "Arrow Keys Y", Target = InputControlType.LeftStickY, Source = UnityInputDeviceProfile.KeyCodeAxis(new KeyCode[] { KeyCode.S, KeyCode.W }) } };
        }
    }
}
