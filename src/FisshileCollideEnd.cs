/*
 * Ends the player's fisshile dash when anything enters this trigger.
 */
using UnityEngine;

public class FisshileCollideEnd : MonoBehaviour
{
    [SerializeField] PlayerMovement player;
    void OnTriggerEnter2D(Collider2D collision)
    {
        player.EndFisshile();
    }
}
