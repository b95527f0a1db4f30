/*
 * Closes a UI panel, by default this button's parent, when a press is released on the same object
 * it began on.
 */
using UnityEngine;

public class UICloseButton : MonoBehaviour {

	public GameObject target;

	// Use this for initialization
	void Start () {

		if(target == null)
		{
			target = transform.parent.gameObject;
		}
	}

	void OnPress(bool isPressed)
	{
		if(enabled&&!isPressed&&UICamera.currentTouch.pressed == UICamera.currentTouch.last)
		{
            //Destroy all atlas tex when we colse.
           UISprite[] sprites = target.GetComponentsInChildren<UISprite>();
           BetterList<UIAtlas> atlasList = new BetterList<UIAtlas>();
           foreach(UISprite sprite in sprites)
           {
               // Each atlas texture is unloaded once, however many sprites use it.
               if(!atlasList.Contains(sprite.atlas))
               {
                   atlasList.Add(sprite.atlas);
                   Resources.UnloadAsset(sprite.atlas.texture);
               }
              
           }
           atlasList.Clear();
           BigLevel.canDrag = true;

            Destroy(target);
		}
	}
}
