// The boot scene (engine scene index 0) as the engine would load it: the persistent objects the
// game's start needs, each with the project's own components and the references the scene sets.
using UnityEngine;

public static class BootScene
{
	public static void Create()
	{
		New("Startup").AddComponent<Startup>();
		New("NetTransport").AddComponent<NetTransport>();
		New("EmojiText").AddComponent<EmojiText>().emojiJsonText = (TextAsset)Resources.Load("Emoji", typeof(TextAsset));
		New("PlaneHandle").AddComponent<PlaneHandle>();
		New("AssetBundleManager").AddComponent<AssetBundleManager>();
		New("MomoMsgManager").AddComponent<MomoMsgManager>();
		New("XCodeMsgManager").AddComponent<XCodeMsgManager>();
		New("DebugText").AddComponent<DebugText>();
		New("GameCenter").AddComponent<GameCenter>();
		New("MySoundManager").AddComponent<MySoundManager>();

		GameObject tap = New("TapEffect");
		GameObject particle = New("ParticleSystem");
		particle.transform.parent = tap.transform;
		TapEffect tapEffect = tap.AddComponent<TapEffect>();
		tapEffect.cam = tap.AddComponent<Camera>();
		tapEffect.trParticleSystem = particle.transform;
		tapEffect.ps = particle.AddComponent<ParticleSystem>();

		GameObject guide = New("GuideManager");
		guide.AddComponent<GuideManager>();
		guide.AddComponent<FunctionOpen>();
		New("Global").AddComponent<Global>();
	}

	static GameObject New(string name)
	{
		return new GameObject(name);
	}
}
