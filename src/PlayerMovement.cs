/*
 * Drives the player character: Input System callbacks store move input and start jumps, the mirror
 * scale shield and the fisshile dash, while FixedUpdate applies either walking forces or dash
 * motion depending on State and Update runs the ground check and counts down the timers. Health,
 * coal and the campfire flame UI change through TakeDamage, HealHealth, TradeHealth and
 * CollectCoal, which triggers and the upgrade manager call from outside. Upgrade flags are public
 * and set by other components; jump strengths switch to upgraded values when ActivateJumpPowerUp
 * runs.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class PlayerMovement : MonoBehaviour
{
    public Vector3 MoveVector;

    [SerializeField] float moveSpeed;

    /// <summary>
    /// Active strengths used by DoJump and Bounce; Awake copies the base values in and
    /// ActivateJumpPowerUp replaces them with the upgraded ones.
    /// </summary>
    [SerializeField] float currentJumpStrength;
    [SerializeField] float currentBounceStrength;
    [SerializeField] float currentPowerBounceStrength;

    //Jump Values
    [SerializeField] float jumpStrength;
    [SerializeField] float upgradedJumpStrength;
    //Bounce Values
    [SerializeField] float bounceStrength;
    [SerializeField] float upgradedBounceStrength;
    //Power Bounce Values
    [SerializeField] float powerBounceStrength;
    [SerializeField] float upgradedPowerBounceStrength;

    /// <summary>
    /// Vertical speed set when the jump button is released while still rising, which cuts the jump
    /// short.
    /// </summary>
    [SerializeField] float CancelJumpStrength;

    [SerializeField] Rigidbody2D rigidBody;
    [SerializeField] Transform visualTransform;
    [SerializeField] Transform gcpR;
    [SerializeField] Transform gcpL;
    [SerializeField] LayerMask isGroundLayer;
    [SerializeField] float maxDistanceForGroundCheck;
    /// <summary>
    /// Set on press and cleared on release, even while airborne, so Bounce can choose the power
    /// bounce.
    /// </summary>
    [SerializeField] bool isJumpHeld;

    //Unlocked Mechanics
    public bool mirrorScaleUnlocked;
    public bool SpringUnlocked;
    public bool FisshileUnlocked;
    public bool JumpUnlocked;

    /// <summary>
    /// Counts down from MirrorScaleCooldown after a use; new input is ignored while it is above
    /// zero.
    /// </summary>
    [SerializeField] float MirrorScaleTimer;
    /// <summary>
    /// 0 runs normal movement and 1 runs the fisshile dash; FixedUpdate dispatches on it.
    /// </summary>
    [SerializeField] int State;
    [SerializeField] float MirrorScaleDuration;
    [SerializeField] float MirrorScaleCooldown;
    [SerializeField] GameObject mirrorScale;
    [SerializeField] float mirrorScaleBounce;
    [SerializeField] bool hasDoneMirrorBounce;

    /// <summary>
    /// Time left of invulnerability after a hit; TakeDamage ignores hits while it is above zero.
    /// </summary>
    [SerializeField] float invincTimer;
    [SerializeField] float invincDuration;

    private int CollectedCoal;

    /// <summary>
    /// Health starts at this value and HealHealth caps at it; the flame UI covers 0 to 5.
    /// </summary>
    [SerializeField] int CurrentMaxHealth = 4;

    [SerializeField] int Health;
    [SerializeField] TextMeshProUGUI CoalUi;
    [SerializeField] float damageLaunchUp;
    [SerializeField] float damageLaunchSide;

    [SerializeField] GameObject CurrentUsedVisual;
    [SerializeField] GameObject RegularFish;
    [SerializeField] GameObject SpringFish;
    [SerializeField] GameObject FisshileVisual;

    /// <summary>
    /// Shared dash timer: counts down in Update, selects the charge or dash phase, and blocks a new
    /// dash while above zero.
    /// </summary>
    [SerializeField] float fisshileTimer;
    [SerializeField] float fisshileDuration;
    [SerializeField] float fisshileSpeed;
    [SerializeField] float fisshileInitialDelay;
    [SerializeField] float fisshileCooldown;
    [SerializeField] float fisshileEndJump;

    /// <summary>
    /// Restored to the rigidbody when the dash ends, since starting the dash sets gravity to zero.
    /// </summary>
    [SerializeField] float gravity = 2f;

    [SerializeField] GameObject flame0;
    [SerializeField] GameObject flame1;
    [SerializeField] GameObject flame2;
    [SerializeField] GameObject flame3;
    [SerializeField] GameObject flame4;

    //For Communication to next scene
    [SerializeField] GameObject log;


    /// <summary>
    /// Facing, +1 or -1, set by Movement and used as the dash direction.
    /// </summary>
    private int direction;

    public bool isGrounded;

    void Awake()
    {
        log.SetActive(false);
        rigidBody.gravityScale = gravity;

        direction = 1;
        CurrentUsedVisual = RegularFish;
        RegularFish.SetActive(true);
        SpringFish.SetActive(false);
        FisshileVisual.SetActive(false);

        currentJumpStrength = jumpStrength;
        currentBounceStrength = bounceStrength;
        currentPowerBounceStrength = powerBounceStrength;

        Health = CurrentMaxHealth;
        // CollectedCoal is still zero here, so the counter shows 0 at scene start.
        CoalUi.text = CollectedCoal.ToString();

        //Activates saved upgrades
        if (SpringUnlocked)
        {
            // Applies the spring stats when the flag was already set before play.
            ActivateJumpPowerUp();
        }
    }


    void FixedUpdate()
    {
        // Only walking or dashing runs per physics step, so the player cannot steer during the
        // dash.
        switch (State)
        {
            case 0:
                Movement();
                break;
            case 1:
                Fisshile();
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {
        GroundCheck();
        MirrorScale();

        // Both timers keep falling below zero; the checks treat zero or less as expired.
        fisshileTimer -= Time.deltaTime;
        invincTimer -= Time.deltaTime;
    }


    public void MoveInput(InputAction.CallbackContext context)
    {
        // Normalised, so a diagonal stick of (1,1) becomes about (0.71,0.71) and walking force
        // drops to about 71 percent.
        MoveVector = context.ReadValue<Vector2>().normalized;
        
    }

    public void JumpInput(InputAction.CallbackContext context)
    {
        //Wont trigger jump if upgrade is not yet unlocked
        if (!JumpUnlocked)
        {
            return;
        }

        switch (context.phase)
        {
            case InputActionPhase.Performed:
                log.SetActive(false);
                // Airborne presses still mark the button as held for a power bounce, even though
                // they do not jump.
                isJumpHeld = true;

                Debug.Log(context.phase);
                Debug.Log("Jump");

                if (!isGrounded)
                {
                    return;
                }

                DoJump();
                break;

            case InputActionPhase.Canceled:
                // Cuts upward speed before clearing the held flag; releasing while falling leaves
                // velocity unchanged.
                CancelJump();
                isJumpHeld = false;
                break;
        }
    }

    public void MirrorScaleInput(InputAction.CallbackContext context)
    {
        // Cooldown, an active dash and the locked upgrade are all checked before the input phase.
        if(MirrorScaleTimer > 0 || State != 0 || !mirrorScaleUnlocked)
        {
            return;
        }

        switch (context.phase)
        {
            case InputActionPhase.Performed:
                MirrorScaleTimer = MirrorScaleCooldown;
                mirrorScale.SetActive(true);

                // Clears all velocity, so the player stops in place; in the air the bounce below
                // then sets only upward speed.
                rigidBody.linearVelocity = Vector2.zero;

                // One airborne bounce per landing: GroundCheck clears hasDoneMirrorBounce when
                // either ray hits ground.
                if (!isGrounded && !hasDoneMirrorBounce)
                {
                    rigidBody.linearVelocity = new Vector2(rigidBody.linearVelocity.x, mirrorScaleBounce);
                    hasDoneMirrorBounce = true;
                    break;
                }
                break;

            default:
                break;
        }
    }

    //Quits the application
    public void ResetScene(InputAction.CallbackContext context)
    {
        switch (context.phase)
        {
            case InputActionPhase.Performed:

                Application.Quit();

                break;

            default:
                break;
        }
    }

    public void FisshileInput(InputAction.CallbackContext context)
    {
        // Starting a dash costs one health, so it is refused at 1 health; this guard does not stop
        // a running dash from being ended.
        if(Health == 1 && State == 0)
        {
            return;
        }

        //Starts Ability
        if(fisshileTimer <= 0 && State == 0 && FisshileUnlocked)
        {
            switch (context.phase)
            {
                case InputActionPhase.Performed:

                    TradeHealth(1);

                    // Gravity off keeps the player level through the charge and the horizontal
                    // dash.
                    rigidBody.gravityScale = 0f;
                    State = 1;
                    // Example: cooldown 3 and initial delay 2.5 give a 0.5 second freeze before
                    // the dash starts.
                    fisshileTimer = fisshileCooldown;
                    break;

                default:
                    break;
            }
        }
        //Ends Ability
        else if (FisshileUnlocked && State == 1 )
        {
            switch (context.phase)
            {
                case InputActionPhase.Performed:

                    //Makes sure you cant cancel out ability until the intial delay has passed
                    if(fisshileTimer < fisshileInitialDelay)
                    {
                        EndFisshile();
                    }

                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// The phase comes from the remaining timer: above fisshileInitialDelay the player charges in
    /// place, below it they dash until EndFisshile runs.
    /// </summary>
    void Fisshile()
    {
        //Freezes player while charging dash attack
        if (fisshileTimer > fisshileInitialDelay)
        {
            rigidBody.linearVelocity = Vector2.zero;
        }

        //Dash attack
        else if (fisshileTimer < fisshileInitialDelay)
        {
            FisshileVisual.SetActive(true);
            CurrentUsedVisual.SetActive(false);

            // Zero vertical speed plus zero gravity keeps the dash horizontal in the facing
            // direction.
            rigidBody.linearVelocity = new Vector2(direction * fisshileSpeed, 0);
        }
    }

    /// <summary>
    /// Called by input, by the collide-end trigger and by TakeDamage; it restores walking state,
    /// visuals and gravity.
    /// </summary>
    public void EndFisshile()
    {
        State = 0;
        // Zeroing the timer lets a new dash start as soon as this one ends.
        fisshileTimer = 0;

        FisshileVisual.SetActive(false);
        CurrentUsedVisual.SetActive(true);

        // The upward impulse lets the player leave the dash with a hop.
        rigidBody.AddForce(new Vector2(0, fisshileEndJump), ForceMode2D.Impulse);
        rigidBody.gravityScale = gravity;

    }

    /// <summary>
    /// The shield stays up while the timer is at or above MirrorScaleDuration, then hides while the
    /// rest runs out; e.g. cooldown 2 and duration 1.5 show it for about half a second.
    /// </summary>
    void MirrorScale()
    {
        if (MirrorScaleTimer > 0)
        {
            MirrorScaleTimer -= Time.deltaTime;

            //Early Ending of the Mirror Scale ability
            if (MirrorScaleTimer < MirrorScaleDuration)
            {
                mirrorScale.SetActive(false);
            }
        }
    }

    public void DoJump()
    {
        // Sets rather than adds vertical speed, so the jump ignores any existing fall speed.
        rigidBody.linearVelocity = new Vector2(rigidBody.linearVelocity.x, currentJumpStrength);
    }

    public void CancelJump()
    {
        // Only applies while rising, so releasing at or after the top of the jump has no effect.
        if (rigidBody.linearVelocity.y > 0)
        {
            rigidBody.linearVelocity = new Vector2(rigidBody.linearVelocity.x, CancelJumpStrength);
        }
    }

    public void Bounce()
    {
        Debug.Log("Bounce");

        // Holding jump when the bounce trigger fires picks the stronger bounce; both replace only
        // vertical speed.
        if (isJumpHeld)
        {
            rigidBody.linearVelocity = new Vector2(rigidBody.linearVelocity.x, currentPowerBounceStrength);
            return;
        }

        rigidBody.linearVelocity = new Vector2(rigidBody.linearVelocity.x, currentBounceStrength);
    }
    public void Movement()
    {
        // Force scales with input, so speed builds up over physics steps and x velocity is never
        // set directly here.
        rigidBody.AddForce(new Vector3(MoveVector.x, 0, 0) * moveSpeed, ForceMode2D.Force);

        // With no input the last facing is kept, so the dash still has a direction.
        if (MoveVector != Vector3.zero)
        {
            if (MoveVector.x > 0)
            {
                direction = 1;
                // Scaling the whole transform mirrors all its children, not only the visual.
                transform.localScale = new Vector3(direction, 1, 1);
                return;
            }
            direction = -1;
            transform.localScale = new Vector3(direction, 1, 1);
        }
    }

    public void GroundCheck()
    {
        bool isLeftCollidingWithGround = Physics2D.Raycast(gcpL.position, Vector3.down, maxDistanceForGroundCheck, isGroundLayer);
        //Visualize RayCastLength
        Debug.DrawRay(gcpL.position, Vector3.down * maxDistanceForGroundCheck, Color.red);

        bool isRightCollidingWithGround = Physics2D.Raycast(gcpR.position, Vector3.down, maxDistanceForGroundCheck, isGroundLayer);
        //Visualize RayCastLength
        Debug.DrawRay(gcpR.position, Vector3.down * maxDistanceForGroundCheck, Color.red);

        // Either ray hitting is enough, so the player stays grounded with one side over a ledge.
        if (isLeftCollidingWithGround || isRightCollidingWithGround)
        {
            isGrounded = true;
            hasDoneMirrorBounce = false;
        }
        else
        {
            isGrounded = false;
        }
    }

    /// <summary>
    /// Repeated calls, such as from each ActivateUpgrade pass, set the same values again.
    /// </summary>
    public void ActivateJumpPowerUp()
    {
        currentJumpStrength = upgradedJumpStrength;
        currentBounceStrength = upgradedBounceStrength;
        currentPowerBounceStrength = upgradedPowerBounceStrength;

        //Replaces fish model visually 
        CurrentUsedVisual = SpringFish;
        SpringFish.SetActive(true);
        RegularFish.SetActive(false);
    }

    public void CollectCoal()
    {
        CollectedCoal++;
        // Each coal also heals one point, capped by HealHealth.
        HealHealth(1);
        //Updates coal number visual to player health is added
        CoalUi.text = CollectedCoal.ToString();
    }

    public void TakeDamage(int damage, Vector3 damagePosition)
    {
        // Within the window after the last hit, damage and knockback are both skipped.
        if (invincTimer > 0)
        {
            return;
        }


        Health = Health - damage;
        // Starts a fresh window; e.g. invincDuration 1 ignores further hits for one second.
        invincTimer = invincDuration;

        if (Health <= 0)
        {
            // Loads the scene at build index 0.
            Death();
        }

        //Gives the visual feedback of Taking damage
        if (damagePosition.x > transform.position.x)
        {
            // Knockback pushes away from the source: a hit from the right launches left and up.
            rigidBody.AddForce(new Vector2(-1 * damageLaunchSide, damageLaunchUp), ForceMode2D.Impulse);
        }
        else
        {
            rigidBody.AddForce(new Vector2(1 * damageLaunchSide, damageLaunchUp), ForceMode2D.Impulse);
        }

        //Updates Ui for campfire flame visual
        UpdateHealthUI();

        //Failsafe end fisshille if you take damage during it
        if (State == 1)
        {
            EndFisshile();
        }
    }

    public void HealHealth(int health)
    {
        Health += health;

        // Example: at 4 of 4, healing 1 gives 5, then it is clamped back to 4.
        if (Health > CurrentMaxHealth)
        {
            Health = CurrentMaxHealth;
        }

        //Updates Ui for campfire flame visual
        UpdateHealthUI();
    }

    /// <summary>
    /// Unlike TakeDamage, this ignores invulnerability, applies no knockback and does not call
    /// Death.
    /// </summary>
    public void TradeHealth(int damage)
    {
        Health = Health - damage;

        //Updates Ui for campfire flame visual
        UpdateHealthUI();
    }

    public void Death()
    {
        SceneManager.LoadScene(0);
    }

    //Dirty code to activate and deactivates campfire flames based on player health
    void UpdateHealthUI()
    {
        // Each branch sets all five flames; a health outside 0 to 5 leaves them as they were.
        if(Health == 5)
        {
            flame0.SetActive(true);
            flame1.SetActive(true);
            flame2.SetActive(true);
            flame3.SetActive(true);
            flame4.SetActive(true);
        }

        if (Health == 4)
        {
            flame0.SetActive(true);
            flame1.SetActive(true);
            flame2.SetActive(true);
            flame3.SetActive(true);
            flame4.SetActive(false);
        }

        if (Health == 3)
        {
            flame0.SetActive(true);
            flame1.SetActive(true);
            flame2.SetActive(true);
            flame3.SetActive(false);
            flame4.SetActive(false);
        }

        if (Health == 2)
        {
            flame0.SetActive(true);
            flame1.SetActive(true);
            flame2.SetActive(false);
            flame3.SetActive(false);
            flame4.SetActive(false);
        }

        if (Health == 1)
        {
            flame0.SetActive(true);
            flame1.SetActive(false);
            flame2.SetActive(false);
            flame3.SetActive(false);
            flame4.SetActive(false);
        }

        if (Health == 0)
        {
            flame0.SetActive(false);
            flame1.SetActive(false);
            flame2.SetActive(false);
            flame3.SetActive(false);
            flame4.SetActive(false);
        }
    }
}
