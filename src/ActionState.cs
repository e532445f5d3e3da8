/// <summary>
/// An unset field or a new array element of this type holds Idle, the zero value.
/// </summary>
public enum ActionState {
	Idle,
	Running,
	ShootStart,
	Shooting,
	ShootEnd,
}
