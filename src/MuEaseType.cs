/// <summary>
/// Curves a MuTween eases along; see MuTween.Ease.
/// </summary>
public enum MuEaseType {
	linear,
	easeOutExpo,
	easeOutQuad,
	easeInCubic,
	spring
}
