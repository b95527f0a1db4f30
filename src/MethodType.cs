/// <summary>
/// What a MuTween changes; MuTween.Stop can stop only the tweens of one kind.
/// </summary>
public enum MethodType {
	MoveTo,
	MoveBy,
	MoveAdd,
	ScaleTo,
	RotateTo,
	ValueTo
}
