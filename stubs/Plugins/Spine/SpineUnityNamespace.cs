// Stand-in for the namespace Spine.Unity of later spine-unity versions: three scripts import it; the 2014 types they use are global.
namespace Spine.Unity {
	static class NamespaceInUse {
	}
}
