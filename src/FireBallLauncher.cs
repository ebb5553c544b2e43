/*
 * Spawns a fireball at the launch point each time the accumulated frame time reaches the cooldown,
 * then restarts the count from zero.
 */
using UnityEngine;

public class FireBallLauncher : MonoBehaviour
{
    [SerializeField] GameObject fireball;
    /// <summary>
    /// The serialized starting value offsets the first shot, e.g. timer 1.5 with cooldown 2 fires
    /// after half a second.
    /// </summary>
    [SerializeField] float timer;

    [SerializeField] float launchCooldown;
    [SerializeField] Transform launchPosition;

    void Update()
    {
        timer += Time.deltaTime;
        if(timer >= launchCooldown)
        {
            Instantiate(fireball, launchPosition.position, launchPosition.rotation);
            timer = 0;
        }
    }
}
