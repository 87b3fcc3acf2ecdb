// The host's part for Rewired (not a Rewired API): press actions and attach a joystick that records vibration.

namespace StandIns {
	public static partial class Host {
		/// <summary>Presses or releases a Rewired action; GetButtonDown sees the press until the end of the next frame.</summary>
		public static void SetButton(string action, bool pressed, int player = 0) =>
			Rewired.ReInput.players.GetPlayer(player).Set(action, pressed ? 1f : 0f);
		/// <summary>Sets a Rewired action's axis value (leaving zero counts as a button press).</summary>
		public static void SetAxis(string action, float value, int player = 0) =>
			Rewired.ReInput.players.GetPlayer(player).Set(action, value);
		/// <summary>Gives the player a joystick with two vibration motors; read its levels with GetVibration.</summary>
		public static Rewired.Joystick AttachJoystick(int player = 0) {
			var j = new Rewired.Joystick(true, 2);
			Rewired.ReInput.players.GetPlayer(player).controllers.joysticks.Add(j);
			return j;
		}
	}
}
