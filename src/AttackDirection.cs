/// <summary>
/// How an npc shows itself to shoot. The value is also the animator's "Attack Mode"; mode 4 is
/// the boss's angry attack, so no direction takes it, and the step directions (above 4) shoot
/// with mode 0.
/// </summary>
public enum AttackDirection {
	StandStill = 0,
	Left,
	Right,
	Up,
	StepLeft = 5,
	StepRight,
	StepUp,
}
