/*
 * Lets a sprite show a texture that is passed in directly or loaded by name from Resources under
 * UI/Icon.
 */
using UnityEngine;

public class SimpleSpriteExtend : SimpleSprite {

	public void Setup(string texName)
	{
        Debug.Log(texName);
		Texture2D tex = Resources.Load("UI/Icon/" + texName) as Texture2D;
		Setup(tex);
	}

	public void Setup(Texture2D tex)
	{
		// Copies the shared material so that setting its texture leaves other sprites sharing it
		// unchanged.
		Material material = new Material(this.renderer.sharedMaterial);
		material.mainTexture = tex;
		m_spriteMesh.material = material;
        Debug.Log(new Vector2(tex.width, tex.height));
		Setup(width, height, new Vector2(0f, tex.height), new Vector2(tex.width, tex.height));
    }

}
