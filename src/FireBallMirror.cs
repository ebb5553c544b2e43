/*
 * When something enters this trigger, sends the linked fireball horizontally away from it, flips
 * its sprite and switches it to its mirrored speed and hitbox.
 */
using UnityEngine;

public class FireBallMirror : MonoBehaviour
{
    [SerializeField] Fireball enemy;
    void OnTriggerEnter2D(Collider2D collision)
    {
        Debug.Log("Flip enemy");

        if (transform.position.x > collision.transform.position.x)
        {
            enemy.direction = +1;
        }
        else
        {
            enemy.direction = -1;
        }

        enemy.SetScale();
        enemy.Mirrored();
    }
}
