/*
 * Runs the intro cartoon screen. Start places the button group and the logo from screen
 * coordinates, hides them and the background, and requests the "Cartoon" asset. The download
 * callback applies the texture, shows both groups and starts PlayCartoon. PlayCartoon resets the
 * background shader's _AlphaValue, plays the background animation and starts SetColorAlpha, which
 * copies that alpha onto the sprites every frame. Update raycasts each released click and starts
 * login when btn_MomoLogin is hit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ProtoBuf;
public class CartoonText : MonoBehaviour {
	/// <summary>
	/// Set in Start, so it refers to the instance that started most recently.
	/// </summary>
	public static CartoonText self;
	public GameObject cartoonPlaneObj;
	public AudioSource musicAs;
	public Transform bgTra;
	public Transform logoTra;

	public SpriteRoot[] spriteRootArr;



	public Material mat;
	
	void BtnLocate () {
		Vector3 cartoonV3 = Camera.mainCamera.ScreenToWorldPoint (new Vector3 (0, 0, 0));

		spriteRootArr[0].transform.parent.position = new Vector3 (0, cartoonV3.y, -0.02f);
		// y takes 51% of the width and x takes 91% of the height, and they are passed as screen x
		// and y. A 1000x600 screen gives the point (510, 546).
		var y = (int)( Screen.width * 0.51f);
		var x = (int)( Screen.height * 0.91f);
		var v3 = Camera.mainCamera.ScreenToWorldPoint(new Vector3(y,x, 0));
		logoTra.position = new Vector3(v3.x, v3.y, -0.2f);
	}
	
	void Start () {
		self = this;
		BtnLocate ();
		spriteRootArr[0].transform.parent.gameObject.SetActive(false);
		bgTra.parent.gameObject.SetActive(false);
		PlaneHandle.DownLoadSmAsset ("Cartoon", DownlaodCallBack);
	}

	void DownlaodCallBack(object obj) {
		if (obj != null) {
			// A non-null object that is not a Texture casts to null and clears the material's
			// texture.
			mat.mainTexture = obj as Texture; 
		}
		spriteRootArr[0].transform.parent.gameObject.SetActive(true);
		bgTra.parent.gameObject.SetActive(true);
		StartCoroutine (PlayCartoon ());

	}
	
	void Update () {
		if (Input.GetButtonUp ("Fire1")) {
			Ray ray = this.camera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if(Physics.Raycast(ray, out hit)  && hit.transform != null) {
				switch (hit.transform.name) {
				case "btn_MomoLogin":
					Data.isUseGuest = false;
					Startup.StartLoginMomo (true);
					break;
				}
			}     
		}
	}

	IEnumerator SetColorAlpha () {
		while (true) {
			foreach (SpriteRoot sr in spriteRootArr) {
				if (!sr.gameObject.activeInHierarchy) {
					sr.gameObject.SetActive(true);
				}
				// The loop never exits, so the sprites keep tracking the background alpha, which
				// is driven by the background animation, until the coroutine is stopped.
				sr.Color = new Color (1, 1, 1, bgTra.renderer.material.GetFloat ("_AlphaValue"));
			}
			yield return null;
		}
	}
	
	IEnumerator PlayCartoon () {
		bgTra.renderer.material.SetFloat ("_AlphaValue", 0);
		bgTra.parent.animation.Play ();
		StartCoroutine (SetColorAlpha ());
		yield return new WaitForSeconds (2);
		// GetInt returns 0 for a missing key, so music plays unless the preference was set to
		// another value.
		if (PlayerPrefs.GetInt ("isMusicOff") == 0) {
			musicAs.Play ();
		}
	}
	
	
}
