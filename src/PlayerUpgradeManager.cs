/*
 * Tracks which upgrades the player owns in a flag array and pushes them onto PlayerMovement, at
 * Start and again after each pickup. Item-tagged triggers with an ItemPickup set the flag for
 * their ID, show the matching log sprite and destroy the pickup's parent; item-tagged triggers
 * without one count as coal.
 */
using UnityEngine;

public class PlayerUpgradeManager : MonoBehaviour
{
    [SerializeField] GameObject Log;
    [SerializeField] SpriteRenderer LogRenderer;
    [SerializeField] Sprite[] Logs;

    [SerializeField] public bool[] UpgradeBools;
    [SerializeField] PlayerMovement player;

    // Start is called before the first frame update
    void Start()
    {
        ActivateUpgrade();
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        Debug.Log("Item Trigger");

        if (collision.CompareTag("Item"))
        {

            if(collision.transform.TryGetComponent(out ItemPickup pickup))
            {
                // The ID indexes both UpgradeBools and Logs, so each array needs an entry for
                // every ID used.
                UpgradeBools[pickup.UpgradeID] = true;

                //Visual To comunicate Segment Acquiered
                Log.SetActive(true);
                LogRenderer.sprite = Logs[pickup.UpgradeID];

                Destroy(collision.transform.parent.gameObject);


                ActivateUpgrade();

            }
            else
            {
                player.CollectCoal();
            }
        }
    }

    public void ActivateUpgrade()
    {
        // Flags only turn features on; clearing one later does not lock the feature again.
        if (UpgradeBools[0] == true)
        {
            player.ActivateJumpPowerUp();
        }

        if (UpgradeBools[1] == true)
        {
            player.mirrorScaleUnlocked = true;
        }

        if (UpgradeBools[2] == true)
        {
            player.FisshileUnlocked = true;
        }

        if (UpgradeBools[3] == true)
        {
            player.JumpUnlocked = true;
        }
    }
}
