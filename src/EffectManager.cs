/*
 * Gives scene-wide access to the most recently awakened instance, which spawns pooled effect
 * objects and plays the named animation on them.
 */
using UnityEngine;
using PI;
public class EffectManager : MonoBehaviour
{
    public static EffectManager Instance=null;
    void Awake()
    {
        Instance = this;
    }
    /// <summary>
    /// 特效名称名字相同
    /// </summary>

    public GameObject createFX(string effectName, Transform parent)
    {
        return createFX(effectName, parent, Vector3.zero);
    }


    public GameObject createFX(string effectName, Transform parent, Vector3 offset)
    {
        // The object is placed at the parent's world position plus offset before it is parented.
        var go = PoolManager.Spawn("ActionEffect", parent.position + offset);
        go.name = effectName;
        go.transform.parent = parent;
        go.GetComponent<ActionEffect>().sprite.PlayAnim(effectName);
        return go;
    }
}
