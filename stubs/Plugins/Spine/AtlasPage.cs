// Stand-in for spine-csharp's AtlasPage: one texture page of an atlas, handed to a TextureLoader.
namespace Spine {
	public class AtlasPage {
	}
}
