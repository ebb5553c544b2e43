/*
 * Moves a projectile horizontally at a constant speed in its direction while physics keeps control
 * of vertical motion; a mirror contact can reverse it and swap in the mirrored speed and hitbox.
 */
using UnityEngine;

public class Fireball : MonoBehaviour
{
    [SerializeField] public float currentMoveSpeed;
    [SerializeField] float moveSpeed;
    [SerializeField] public float mirroredMoveSpeed;
    [SerializeField] Rigidbody2D rigidBody;
    [SerializeField] public int direction;
    [SerializeField] GameObject hitBox;
    [SerializeField] GameObject mirroredHiBox;
    
    // Start is called before the first frame update
    void Start()
    {
        SetScale();

        currentMoveSpeed = moveSpeed;

        mirroredHiBox.SetActive(false);
        hitBox.SetActive(true);
    }

    void FixedUpdate()
    {
        // Written every physics step, so other pushes on x are overwritten while gravity still
        // acts on y.
        rigidBody.linearVelocity = new Vector2(direction * currentMoveSpeed, rigidBody.linearVelocity.y);
    }

    public void SetScale()
    {
        // Positive direction flips the sprite on x; zero or negative keeps the default facing.
        if (direction > 0)
        {
            transform.localScale = new Vector3(-1, 1, 1);
            return;
        }

        transform.localScale = new Vector3(1, 1, 1);
    }

    public void Mirrored()
    {
        currentMoveSpeed = mirroredMoveSpeed;

        mirroredHiBox.SetActive(true);
        hitBox.SetActive(false);
    }
}
