/*
 * Passes the position of whatever enters this trigger to the linked enemy, launching it away.
 */
using UnityEngine;

public class CoalieMirror : MonoBehaviour
{

    [SerializeField] GroundEnemy enemy;
    void OnTriggerEnter2D(Collider2D collision)
    {
        Debug.Log("Flip enemy");
        enemy.MirrorFlip(collision.transform.position);
    }
}
