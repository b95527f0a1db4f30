/*
 * Plays a box-opening reward sequence. StartDrawEffect records the box and template positions and
 * starts a coroutine. The coroutine runs the closed-box clip, then bursts particles and an
 * optional sound with the open clip, then clones the template sprite once per ObjInfo and launches
 * each clone on its own move clip 0.1 s apart. ClearPlane uses the recorded positions and the
 * clone array to restore the scene and hide this object, so it belongs between two draws.
 */
using UnityEngine;
using System.Collections;

public class DrawEffect : MonoBehaviour 
{
    public GameObject okBtnObj;
	public PackedSprite drawBoxPs;
    public PackedSprite getObjInfoPs;
	public ParticleSystem openBoomPar;
    public ParticleSystem openBoxFrontPar;
    public ParticleSystem openBoxBehindPar;
	public AudioSource openBoxSou;

    private ObjInfo[] getObjInfoArr;
    /// <summary>
    /// Clones made by DrawEffectFunction, kept so ClearPlane can destroy them; null until the first
    /// draw reaches the cloning step.
    /// </summary>
    private PackedSprite[] getObjInfoPsArr;
    private Vector3 boxStartPos;
    private Vector3 getObjPrefabPos;

    /// <summary>
    /// Positions are captured here, before any animation moves the box, so ClearPlane can put them
    /// back.
    /// </summary>
    public void StartDrawEffect(ObjInfo[] _getObjInfoArr)
    {
        boxStartPos = drawBoxPs.transform.position;
        getObjPrefabPos = getObjInfoPs.transform.position;
        this.getObjInfoArr = _getObjInfoArr;
        StartCoroutine(DrawEffectFunction());
    }

    public void ClearPlane()
    {
        drawBoxPs.transform.position = boxStartPos;

        if (getObjInfoPsArr != null)
        {
            foreach (PackedSprite getObjPs in getObjInfoPsArr)
            {
                if (getObjPs != null)
                {
                    // A clone reparented under a generated rotate object is removed with that object;
                    // a clone that was never reparented is destroyed on its own.
                    Destroy(getObjPs.transform.parent != null ? getObjPs.transform.parent.gameObject : getObjPs.gameObject);
                }
            }
        }

        getObjInfoPs.transform.position = getObjPrefabPos;
        getObjInfoPs.transform.localScale = new Vector3(0.001f, 0.001f, 1);

        openBoxFrontPar.Stop(true);
        openBoxBehindPar.Stop(true);
        openBoxBehindPar.gameObject.SetActive(false);
        openBoxFrontPar.gameObject.SetActive(false);

        this.gameObject.SetActive(false);
    }

    IEnumerator DrawEffectFunction()
    {
        okBtnObj.SetActive(false);
        
        drawBoxPs.PlayAnim(0);
        drawBoxPs.animation.Play("anim_NilOpenBox");

        while (drawBoxPs.animation.IsPlaying("anim_NilOpenBox"))
        {
            yield return null;
        }
        
        openBoxBehindPar.gameObject.SetActive(true);
        openBoxFrontPar.gameObject.SetActive(true);
        openBoxFrontPar.Play(true);
        openBoxBehindPar.Play(true);
        openBoomPar.Play(true);

        drawBoxPs.PlayAnim(1);

        drawBoxPs.animation.Play("anim_HasOpenBox");
		// GetInt returns 0 when the key is absent, so the sound plays unless isSoundOff was stored
		// as nonzero.
		if (PlayerPrefs.GetInt("isSoundOff") == 0)
		{
            openBoxSou.Play();
        }
        while (drawBoxPs.animation.isPlaying)
        {
            yield return null;
        }

        getObjInfoPsArr = new PackedSprite[getObjInfoArr.Length];
        for (int i = 0; i < getObjInfoArr.Length; i++)
        {
            getObjInfoPsArr[i] = (Instantiate(getObjInfoPs.gameObject) as GameObject).GetComponent<PackedSprite>();
            getObjInfoPsArr[i].transform.position = getObjInfoPs.transform.position;
        }

        if (getObjInfoArr.Length == 1)
        {
            SetRotateParent(getObjInfoPsArr[0], false);
            StartCoroutine(SetGetObjInfo(getObjInfoPsArr[0], getObjInfoArr[0], "anim_Move3"));

            yield return new WaitForSeconds(0.1f);
        }
        else
        {
            for (int i = 0; i < getObjInfoPsArr.Length; i++)
            {
                string animName = string.Empty;
                // Slots 0–9 map to paths: 3 and 4 reuse Move2 and Move1 mirrored, and 8 and 9
                // reuse Move5 and Move4 mirrored. From slot 10 the button is shown and the
                // coroutine ends, leaving the remaining clones unparented at the template
                // position.
                switch (i)
                {
                    case 0: SetRotateParent(getObjInfoPsArr[i], false); animName = "anim_Move1"; break;
                    case 1: SetRotateParent(getObjInfoPsArr[i], false); animName = "anim_Move2"; break;
                    case 2: SetRotateParent(getObjInfoPsArr[i], false); animName = "anim_Move3"; break;
                    case 3: SetRotateParent(getObjInfoPsArr[i], true); animName = "anim_Move2"; break;
                    case 4: SetRotateParent(getObjInfoPsArr[i], true); animName = "anim_Move1"; break;
                    case 5: SetRotateParent(getObjInfoPsArr[i], false); animName = "anim_Move4"; break;
                    case 6: SetRotateParent(getObjInfoPsArr[i], false); animName = "anim_Move5"; break;
                    case 7: SetRotateParent(getObjInfoPsArr[i], false); animName = "anim_Move6"; break;
                    case 8: SetRotateParent(getObjInfoPsArr[i], true); animName = "anim_Move5"; break;
                    case 9: SetRotateParent(getObjInfoPsArr[i], true); animName = "anim_Move4"; break;
                    default: okBtnObj.SetActive(true); yield break;
                }

                // Vector3.back * -0.1f is (0, 0, 0.1), so each clone starts at the box position
                // moved 0.1 along +z.
                getObjInfoPsArr[i].transform.position = drawBoxPs.transform.position + Vector3.back * -0.1f;
                StartCoroutine(SetGetObjInfo(getObjInfoPsArr[i], getObjInfoArr[i], animName));

                // Starts are staggered 0.1 s apart; with 4 rewards the button returns about 0.4 s
                // after the first start, without waiting for the moves to end.
                yield return new WaitForSeconds(0.1f);
            }
        }
                 
        okBtnObj.SetActive(true);
    }
	
    /// <summary>
    /// Picks the reward's frame from animIndex, hides it during the move clip, emits one particle
    /// from the par_GetObjEffect child at the end point, then reveals it 0.1 s later. The parameter
    /// shadows the template field of the same name.
    /// </summary>
    IEnumerator SetGetObjInfo(PackedSprite getObjInfoPs, ObjInfo objInfo, string animName)
    {
        getObjInfoPs.PlayAnim(objInfo.animIndex.ToString());
        getObjInfoPs.renderer.enabled = false;
        getObjInfoPs.animation.Play(animName);

        while (getObjInfoPs.animation.isPlaying)
        {
            yield return null;
        }

        getObjInfoPs.transform.FindChild("par_GetObjEffect").particleSystem.Emit(1);

        yield return new WaitForSeconds(0.1f);

        getObjInfoPs.renderer.enabled = true;
    }

    private void SetRotateParent(PackedSprite getObjPs, bool isRotate)
    {
        // Each call makes a new pivot at x = 0, y = 0 and the clone's z; a 180° y rotation flips
        // the clone's local x, mirroring its clip left to right. Parenting under this object keeps
        // it in the hierarchy that ClearPlane deactivates.
        GameObject rotateParent = new GameObject("man_Rotate");
        rotateParent.transform.position = new Vector3(0, 0, getObjPs.transform.position.z);
        float yRotate = isRotate ? 180 : 0;
        rotateParent.transform.eulerAngles = new Vector3(0, yRotate, 0);
        getObjPs.transform.parent = rotateParent.transform;
        rotateParent.transform.parent = this.transform;
    }
}
