/*
 * Destroys the parent enemy object whenever anything enters this trigger.
 */
using UnityEngine;

public class EnemyStomper : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D collision)
    {
        Debug.Log("Enemy got Stomped");

        Destroy(transform.parent.gameObject);
    }
}
