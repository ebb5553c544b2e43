/*
 * Bounces the linked player upward whenever anything enters this trigger.
 */
using UnityEngine;

public class PlayerBounce : MonoBehaviour
{
    [SerializeField] PlayerMovement player;
    void OnTriggerEnter2D(Collider2D collision)
    {
        player.Bounce();
    }
}
