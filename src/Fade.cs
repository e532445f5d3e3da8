/// <summary>
/// Two fade directions, In and Out; In is zero, the default value.
/// </summary>
public enum Fade {
	In,
	Out,
}
