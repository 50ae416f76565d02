// The player's controls, stored as an int under "Controller" by ControlManager (0, the default, is Tilt).
public enum Controller
{
	Tilt = 0,
	Joystick = 1
}
