// Stand-in for Rewired's input API (ReInput, Player, Joystick), written for this project: no Rewired code.
// Each action has one value the host sets (StandIns.Host.SetButton/SetAxis); a button is "held" while it is non-zero.
using System.Collections.Generic;

namespace Rewired {
	public static class ReInput {
		internal static readonly Dictionary<int, Player> all = new Dictionary<int, Player>();
		public static PlayerHelper players { get; } = new PlayerHelper();

		public sealed class PlayerHelper {
			internal PlayerHelper() { }
			public Player GetPlayer(int playerId) {
				if (!all.TryGetValue(playerId, out Player p)) all[playerId] = p = new Player();
				return p;
			}
		}

		// End of a frame: what went down in it is no longer new.
		internal static void EndFrame() {
			foreach (Player p in all.Values) p.down.Clear();
		}
		internal static void Reset() => all.Clear();
	}

	public class Player {
		internal readonly Dictionary<string, float> values = new Dictionary<string, float>();
		internal readonly HashSet<string> down = new HashSet<string>();
		internal Player() { }

		public ControllerHelper controllers { get; } = new ControllerHelper();

		public float GetAxis(string actionName) => values.TryGetValue(actionName, out float v) ? v : 0f;
		public bool GetButton(string actionName) => GetAxis(actionName) != 0f;
		public bool GetButtonDown(string actionName) => down.Contains(actionName);

		// Sets an action's value as a controller would; leaving zero counts as a press.
		internal void Set(string action, float value) {
			if (value != 0f && !GetButton(action)) down.Add(action);
			values[action] = value;
		}

		public sealed class ControllerHelper {
			internal ControllerHelper() { }
			internal readonly List<Joystick> joysticks = new List<Joystick>();
			public IList<Joystick> Joysticks => joysticks.AsReadOnly();
		}
	}

	public class Joystick {
		readonly float[] motors;
		internal Joystick(bool vibration, int motorCount) {
			supportsVibration = vibration;
			motors = new float[motorCount];
		}
		public bool supportsVibration { get; }
		public int vibrationMotorCount => motors.Length;
		// Motor levels run from 0 to 1; a motor the joystick lacks ignores the call.
		public void SetVibration(int motorIndex, float motorLevel) {
			if (supportsVibration && motorIndex >= 0 && motorIndex < motors.Length)
				motors[motorIndex] = motorLevel < 0f ? 0f : motorLevel > 1f ? 1f : motorLevel;
		}
		public void StopVibration() { for (int i = 0; i < motors.Length; i++) motors[i] = 0f; }
		// The level the motor was last set to (for the host and tests to read).
		public float GetVibration(int motorIndex) => motorIndex >= 0 && motorIndex < motors.Length ? motors[motorIndex] : 0f;
	}
}
