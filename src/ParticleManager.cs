/*
 * Controls a particle system and its child systems: plays them at a position and schedules
 * destruction of this object, recolors them, or stops them once a followed object becomes
 * inactive.
 */
using UnityEngine;
using System.Collections;

public class ParticleManager : MonoBehaviour
{
    public ParticleSystem particleParent;

    public void Follow(GameObject followObj)
    {
        particleParent.Play();
        StartCoroutine(FollowFunction(followObj));
    }

    IEnumerator FollowFunction(GameObject followObj)
    {
        while (true)
        {
            // The loop never ends, so Stop repeats every frame while followObj is inactive.
            if (!followObj.activeInHierarchy)
            {
                Stop();
            }
            yield return null;
        }
    }
    public void Play(bool isWithChild=true)
    {
        Play(this.transform.position, isWithChild);
    }
    public void Play(Vector3 pos, bool isWithChild=true)
    {
        // Passes an infinite delay to Destroy.
        Play(pos,float.PositiveInfinity, isWithChild);
    }
    public void Play(Vector3 pos,float destroyTime, bool isWithChild = true)
    {
        particleParent.transform.position = pos;
        particleParent.Play(isWithChild);
        Destroy(this.gameObject, destroyTime);
    }
    public void Stop()
    {
        particleParent.Stop(true);
    }
    public void SetColor(Color col)
    {
        particleParent.startColor = col;
        // The lookup includes components on this object itself, so particleParent may be set again
        // here.
        ParticleSystem[] particles = this.transform.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem p in particles)
        {
            p.startColor = col;
        }
    }
}
