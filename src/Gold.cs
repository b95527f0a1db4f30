/*
 * Once picked up, a pooled gold item moves toward a fixed point; on arrival it tells the Player
 * object to add 2 gold and returns itself to the pool.
 */
using UnityEngine;

public class Gold : MonoBehaviour
{
    bool pickUp = false;
    private Vector3 targetPos = new Vector3(0,4,4.2f);
    GameObject player;
    void OnEnable()
    {
        pickUp = false;
        player = GameObject.Find("Player");
    }
    void SetPickUp(bool b)
    {
        pickUp = b;
    }
    void Update()
    {
        if (pickUp)
        {
            transform.position = Vector3.Lerp(transform.position, targetPos, 0.1f);
            // Lerp closes 10% of the gap each frame and never quite reaches the target, so arrival
            // counts once y is 3.5 or above.
            if (transform.position.y >= targetPos.y - 0.5)
            {
                player.SendMessage("SetGold", 2, SendMessageOptions.DontRequireReceiver);
                PI.PoolManager.Despawn(gameObject);
            }
        }
    }
}
