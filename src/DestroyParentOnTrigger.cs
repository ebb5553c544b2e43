/*
 * On any trigger contact, this optionally spawns the assigned item at this object's position and
 * rotation, then destroys the parent object.
 */
using UnityEngine;

public class DestroyParentOnTrigger : MonoBehaviour
{
    [SerializeField] bool dropItem;
    [SerializeField] GameObject Item;
    void OnTriggerEnter2D(Collider2D collision)
    {
        if(dropItem)
        {
            Instantiate(Item, transform.position, transform.rotation);
        }

        Destroy(transform.parent.gameObject);
    }

}
