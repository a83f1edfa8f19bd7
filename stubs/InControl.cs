// Stand-in for the InControl input library, not this project's code: keyboard devices built from the
// profiles' key mappings and read through UnityEngine.Input. There are no gamepads here.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace InControl
{
	/// <summary>
	/// None comes first, so it is the target of a mapping that sets none, and no control reads it.
	/// </summary>
	public enum InputControlType { None, LeftStickX, LeftStickY, Action1, Action2, Action3, Action4 }

	public class InputControlMapping
	{
		public string Handle;
		public InputControlType Target;
		public Func<float> Source;
	}

	public class UnityInputDeviceProfile
	{
		public string Name;
		public string Meta;
		public string[] SupportedPlatforms;
		public float Sensitivity;
		public float LowerDeadZone;
		public InputControlMapping[] ButtonMappings;
		public InputControlMapping[] AnalogMappings;

		public static Func<float> KeyCodeButton(KeyCode[] keys)
		{
			return () => keys.Any(Input.GetKey) ? 1f : 0f;
		}

		/// <summary>
		/// The first key gives -1, the second +1.
		/// </summary>
		public static Func<float> KeyCodeAxis(KeyCode[] keys)
		{
			return () => (Input.GetKey(keys[1]) ? 1f : 0f) - (Input.GetKey(keys[0]) ? 1f : 0f);
		}
	}

	public class InputControl
	{
		public float Value { get; private set; }

		/// <summary>
		/// Pressed in this update and not in the last.
		/// </summary>
		public bool WasPressed { get; private set; }

		public bool IsPressed
		{
			get { return Value != 0f; }
		}

		internal void Update(float value)
		{
			WasPressed = value != 0f && Value == 0f;
			Value = value;
		}
	}

	public class InputDevice
	{
		readonly Dictionary<InputControlType, InputControl> controls = Enum.GetValues<InputControlType>().ToDictionary(type => type, type => new InputControl());
		protected UnityInputDeviceProfile profile;

		public InputControl Action1 { get { return controls[InputControlType.Action1]; } }
		public InputControl Action2 { get { return controls[InputControlType.Action2]; } }
		public InputControl Action3 { get { return controls[InputControlType.Action3]; } }
		public InputControl LeftStickX { get { return controls[InputControlType.LeftStickX]; } }

		/// <summary>
		/// Reads every mapping of the profile; true when a control is pressed.
		/// </summary>
		internal bool Update()
		{
			foreach(InputControlMapping mapping in profile.ButtonMappings.Concat(profile.AnalogMappings))
			{
				controls[mapping.Target].Update(mapping.Source());
			}
			return controls.Values.Any(control => control.IsPressed);
		}
	}

	public class UnityInputDevice : InputDevice
	{
		public UnityInputDevice(UnityInputDeviceProfile profile)
		{
			this.profile = profile;
		}
	}

	public static class InputManager
	{
		public static readonly List<InputDevice> Devices = new List<InputDevice>();
		static InputDevice lastUsed;

		/// <summary>
		/// The device last used, else the first attached.
		/// </summary>
		public static InputDevice ActiveDevice
		{
			get { return lastUsed ?? Devices[0]; }
		}

		/// <summary>
		/// Empties the device list: there are no gamepads to find.
		/// </summary>
		public static void Setup()
		{
			Devices.Clear();
			lastUsed = null;
		}

		public static void AttachDevice(InputDevice device)
		{
			Devices.Add(device);
		}

		public static void Update()
		{
			foreach(InputDevice device in Devices)
			{
				if(device.Update()) lastUsed = device;
			}
		}
	}
}
