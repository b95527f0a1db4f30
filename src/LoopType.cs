/// <summary>
/// What a MuTween does at its end: stop, start over, or turn back.
/// </summary>
public enum LoopType {
	none,
	loop,
	pingPong
}
