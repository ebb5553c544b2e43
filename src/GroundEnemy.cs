/*
 * Walks an enemy by pushing it with a constant force each physics step and reverses it when a
 * horizontal raycast from the wall check point hits the wall layer. Direction is kept at +1 or -1
 * and the x scale is flipped to match. Mirror contacts call MirrorFlip, which adds an impulse away
 * from the mirror without changing the walking direction.
 */
using UnityEngine;

public class GroundEnemy : MonoBehaviour
{
    [SerializeField] float moveSpeed;
    [SerializeField] int direction;
    [SerializeField] Rigidbody2D rigidbody;
    [SerializeField] Transform WallCheck;

    [SerializeField] Vector3 LeftWCpos;
    [SerializeField] Vector3 RightWCpos;

    [SerializeField] float maxDistanceForWallCheck;
    [SerializeField] LayerMask isWallLayer;

    [SerializeField] float MirrorFlipUpwardsLaunchForce;
    [SerializeField] float MirrorFlipSidewaysLaunchForce;

    // Start is called before the first frame update
    void Start()
    {
        // Normalises the inspector direction to -1 or +1; zero counts as right, so 0 becomes 1
        // with x scale -1.
        if (direction < 0)
        {
            direction = -1;
            transform.localScale = new Vector3(1, 1, 1);
            return;
        }

        direction = 1;
        transform.localScale = new Vector3(-1, 1, 1);
    }


    void FixedUpdate()
    {
        // Force rather than velocity, so speed builds up over steps and MirrorFlip impulses are
        // not overwritten.
        rigidbody.AddForce(new Vector2(direction * moveSpeed, 0), ForceMode2D.Force);
    }

    // Update is called once per frame
    void Update()
    {
        DirectionChange();
    }

    void DirectionChange()
    {
        // The ray points along the current direction, so only a wall ahead causes a turn.
        bool isHitboxCollidingWithWall = Physics2D.Raycast(WallCheck.position, new Vector2(direction, 0), maxDistanceForWallCheck, isWallLayer);
        Debug.DrawRay(WallCheck.position, new Vector2(direction, 0) * maxDistanceForWallCheck, Color.red);

        if (isHitboxCollidingWithWall)
        {
            if (direction > 0)
            {
                direction = -1;
                transform.localScale = new Vector3(1, 1, 1);
                return;
            }

            direction = 1;
            transform.localScale = new Vector3(-1, 1, 1);

        }
    }
    
    public void MirrorFlip(Vector3 mirrorPosition)
    {
        // A mirror to the right launches left and one to the left or level launches right, both
        // with the same upward force.
        if (mirrorPosition.x > transform.position.x)
        {
            rigidbody.AddForce(new Vector2(-1 * MirrorFlipSidewaysLaunchForce, MirrorFlipUpwardsLaunchForce), ForceMode2D.Impulse);
            return;
        }

        rigidbody.AddForce(new Vector2(1 * MirrorFlipSidewaysLaunchForce, MirrorFlipUpwardsLaunchForce), ForceMode2D.Impulse);
    }
}
