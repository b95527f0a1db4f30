/*
 * Spine attachment and texture-wrap kinds, plus contracts for loading and unloading atlas page
 * textures and applying a timeline to a skeleton.
 */
namespace Spine {
	public enum AttachmentType {
		region, boundingbox, mesh, skinnedmesh
	}

	public enum TextureWrap {
		MirroredRepeat, ClampToEdge, Repeat
	}

	public interface TextureLoader {
		void Load (AtlasPage page, string path);
		void Unload (object texture);
	}

	public interface Timeline {
		void Apply (Skeleton skeleton, float lastTime, float time, System.Collections.Generic.List<Event> firedEvents, float alpha);
	}
}
