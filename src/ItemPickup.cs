/*
 * Marks an item as an upgrade; its ID indexes the upgrade manager's flag and log sprite arrays.
 */
using UnityEngine;

public class ItemPickup : MonoBehaviour
{
    public int UpgradeID;
    public Sprite Log;
}
