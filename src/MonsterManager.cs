/*
 * Finds one live, active monster near a given monster by querying physics colliders on the
 * Monster_Attack layer.
 */
using UnityEngine;

public class MonsterManager : MonoBehaviour
{
    public static MonsterManager Instance=null;
    void Awake()
    {
        Instance = this;
    }

    public MonsterOne getMonsterNeighbor(MonsterOne m, float r)
    {
        Collider[] cls = Physics.OverlapSphere(m._transform.position, r, 1 << LayerMask.NameToLayer("Monster_Attack"));

        foreach (Collider c in cls)
        {
            if (c.transform.parent == null) continue;
            // This tests the searching monster, not the candidate, so a non-rendering m gets null.
            if (!m.IsRendering()) continue;

            GameObject go = c.transform.parent.gameObject;
            if (!go.activeInHierarchy) continue;
            MonsterOne monster = go.GetComponent<MonsterOne>();
            if (monster.id == m.id || monster.parasiticMonsters.Count > 0) continue;
            if (monster.isDie) continue;
            // Returns the first match in overlap order, not necessarily the nearest.
            return monster;
        }

        return null;
    }
}
