/*
 * Deals one point of damage to the player on any trigger contact, knocking it away from the
 * contact.
 */
using UnityEngine;

public class PlayerHurtDetection : MonoBehaviour
{
    [SerializeField] PlayerMovement player;
    void OnTriggerEnter2D(Collider2D collision)
    {
        Debug.Log("HurtDetectTrigger");
        player.TakeDamage(1, collision.transform.position);
    }
}
