/*
 * Checks what each game script does by driving the example's scene with typed keys and counted
 * frames. xUnit makes a new instance for each test, so the constructor rebuilds the scene every
 * time. The helpers advance Engine.Frame, press and release keys through Level.Press, find active
 * objects by name and move the player directly. With 0.02 seconds per frame, 50 frames make one
 * second, which ties the frame counts below to the durations set in Level.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

// The jobs of the scripts, played in the example's scene 0 with its typed keys; one scene at a time
public class JobTests
{
    public JobTests()
    {
        Level.Load();
    }

    static Rigidbody2D Body => Level.player.GetComponent<Rigidbody2D>();
    static Vector3 At => Level.player.transform.position;
    /// <summary>
    /// This counts flames by activeSelf, and all flames are root objects.
    /// </summary>
    static int Flames => Engine.objects.Count(o => o.name.StartsWith("flame") && o.activeSelf);

    static void Run(int frames, Func<bool> until = null)
    {
        // The stop condition is checked before each frame, and a null condition runs every frame.
        for (int i = 0; i < frames && until?.Invoke() != true; i++)
        {
            Engine.Frame();
        }
    }

    static void Press(string key) => Level.Press(key, InputActionPhase.Performed);
    static void Release(string key) => Level.Press(key, InputActionPhase.Canceled);
    /// <summary>
    /// With a parent given, only its direct children match.
    /// </summary>
    static GameObject Find(string name, GameObject parent = null) =>
        Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy && (parent == null || o.transform.parent == parent.transform));
    static bool Shown(string name) => Find(name) != null;

    // Walks until the player passes x, then lets it come to rest
    static void WalkTo(float x)
    {
        // The direction comes from where the player stands now. After releasing the key, 40 more
        // frames let damping 3 bring the player nearly to rest.
        var key = x > At.x ? "right" : "left";
        Press(key);
        Run(500, () => key == "right" ? At.x > x : At.x < x);
        Release(key);
        Run(40);
    }

    static void Teleport(float x, float y)
    {
        Level.player.transform.position = new Vector3(x, y, 0);
        // Zeroing the velocity keeps the speed from before the jump out of the test.
        Body.linearVelocity = Vector2.zero;
    }

    // Meets the coalie's hitbox from behind, where it walks away
    static void HitByCoalie()
    {
        var coalie = Find("Coalie").transform;
        // Half widths 0.6 for the coalie's hit box and 0.4 for the hurt box touch when centres are
        // under 1.0 apart, so 0.9 overlaps. The hit box spans y 0.1 to 0.7 and the hurt box y 0.3
        // to 0.9.
        Teleport(coalie.position.x + 0.9f * coalie.localScale.x, 0.5f);
        Run(1);
    }

    // All four upgrades saved before the scene starts
    static void Unlock()
    {
        Array.Fill(Level.player.GetComponent<PlayerUpgradeManager>().UpgradeBools, true);
        Run(5);
    }

    [Fact]
    public void WalkPushesAndTurnsThePlayer()
    {
        Press("right");
        Run(20);
        Assert.True(At.x > 1);
        Assert.Equal(1, Level.player.transform.localScale.x);
        Release("right");
        Press("left");
        Run(60);
        Assert.True(At.x < 0);
        Assert.Equal(-1, Level.player.transform.localScale.x);
    }

    [Fact]
    public void JumpIsLockedUntilItsUpgrade()
    {
        Run(5);
        Press("jump");
        Run(10);
        // 0.5 is the resting centre height, compared to two decimals.
        Assert.Equal(0.5f, At.y, 2);
    }

    [Fact]
    public void JumpLeavesTheGroundAndHidesTheLog()
    {
        // Passing x 1.3 puts the player's right edge at 1.8, inside the x 2 upgrade's left edge at
        // 1.7, so the id 3 upgrade is collected.
        WalkTo(1.3f);
        Assert.True(Shown("Log"));
        Press("jump");
        // 10 is jumpStrength from Level.
        Assert.Equal(10, Body.linearVelocity.y);
        Assert.False(Shown("Log"));
        Run(10);
        Assert.True(At.y > 1);
    }

    [Fact]
    public void JumpIsRefusedInTheAirAndCutOnlyWhileRising()
    {
        WalkTo(1.3f);
        Press("jump");
        Run(5);
        var rising = Body.linearVelocity.y;
        Press("jump");
        Assert.Equal(rising, Body.linearVelocity.y);
        Release("jump");
        // 2 is CancelJumpStrength.
        Assert.Equal(2, Body.linearVelocity.y);
        Press("jump");
        Run(10);
        var falling = Body.linearVelocity.y;
        Release("jump");
        Assert.True(falling < 0);
        Assert.Equal(falling, Body.linearVelocity.y);
    }

    [Fact]
    public void UpgradePickupSavesShowsItsLogAndApplies()
    {
        // At 4.3 the player is 0.7 from the id 0 upgrade at x 5, under the 0.8 that makes contact,
        // so ids 3 and 0 are both taken.
        WalkTo(4.3f);
        Assert.Equal(new[] { true, false, false, true }, Level.player.GetComponent<PlayerUpgradeManager>().UpgradeBools);
        Assert.Equal("log0", Find("Log").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(2, Engine.objects.Count(o => o.name == "Upgrade"));
        Assert.False(Shown("RegularFish"));
        Press("jump");
        // 14 is upgradedJumpStrength.
        Assert.Equal(14, Body.linearVelocity.y);
    }

    [Fact]
    public void SavedSpringAppliesOnAwake()
    {
        Level.player.SpringUnlocked = true;
        Run(1);
        Assert.True(Shown("SpringFish"));
    }

    [Fact]
    public void CoalCountsAndHealsNoHigherThanTheMax()
    {
        WalkTo(-3.5f);
        Assert.Equal("1", Level.coalCounter.text);
        Assert.False(Shown("Coal"));
        // Four flames are shown at the start, and there are still four after the pickup.
        Assert.Equal(4, Flames);
    }

    [Fact]
    public void MirrorScaleStopsThePlayerThenHidesAndCoolsDown()
    {
        Unlock();
        Press("right");
        Run(10);
        Press("mirror");
        Assert.Equal(Vector2.zero, Body.linearVelocity);
        Assert.True(Shown("MirrorScale"));
        // MirrorScaleDuration 0.2 s is 10 frames and the cooldown 0.6 s is 30 frames, so here the
        // press after 21 frames fails and the one after 31 frames works.
        Run(21);
        Assert.False(Shown("MirrorScale"));
        Press("mirror");
        Assert.False(Shown("MirrorScale"));
        Run(10);
        Press("mirror");
        Assert.True(Shown("MirrorScale"));
    }

    [Fact]
    public void MirrorScaleBouncesOnceInTheAirUntilLanding()
    {
        Unlock();
        Teleport(0, 8);
        Run(2);
        Press("mirror");
        // 6 is mirrorScaleBounce.
        Assert.Equal(6, Body.linearVelocity.y);
        Run(31);
        Press("mirror");
        Assert.Equal(0, Body.linearVelocity.y);
        // The 150 frames give the player time to fall from 8 and land before the next try.
        Run(150);
        Teleport(0, 8);
        Run(2);
        Press("mirror");
        Assert.Equal(6, Body.linearVelocity.y);
    }

    [Fact]
    public void MirrorThrowsTheCoalieUpAndAway()
    {
        Unlock();
        var coalie = Find("Coalie");
        // The 3 wide mirror box reaches 1.5 from the player and the detector's half width is 0.5,
        // so a gap of 1.8 overlaps.
        Teleport(coalie.transform.position.x - 1.8f, 0.5f);
        Press("mirror");
        Run(1);
        var thrown = coalie.GetComponent<Rigidbody2D>().linearVelocity;
        Assert.True(thrown.x > 0 && thrown.y > 0);
    }

    [Fact]
    public void MirrorTurnsTheFireball()
    {
        Unlock();
        Teleport(40, 0.5f);
        // The fireball leaves x 45 at -3 units a second. Once it is below 42, the 10 frames after
        // the press bring it within the mirror box's reach of 41.5 and its own 0.3 half width.
        Run(400, () => Find("Fireball")?.transform.position.x < 42);
        Press("mirror");
        Run(10);
        var fireball = Find("Fireball");
        // 5 is mirroredMoveSpeed.
        Assert.Equal(5, fireball.GetComponent<Rigidbody2D>().linearVelocity.x);
        Assert.Equal(-1, fireball.transform.localScale.x);
        Assert.NotNull(Find("MirroredHitBox", fireball));
        Assert.Null(Find("HitBox", fireball));
    }

    [Fact]
    public void FisshileHoldsStillThenDashesUntilPressedAgain()
    {
        Unlock();
        Teleport(30, 0.5f);
        Press("left");
        Run(5);
        Release("left");
        var start = At.x;
        Press("fisshile");
        // Starting the dash takes one flame: 4 becomes 3.
        Assert.Equal(3, Flames);
        Assert.Equal(0, Body.gravityScale);
        Run(10);
        Assert.Equal(start, At.x, 2);
        Run(10);
        Assert.True(At.x < start - 0.5f && Body.linearVelocity.y == 0);
        Assert.True(Shown("FisshileVisual"));
        Assert.False(Shown("SpringFish"));
        Press("fisshile");
        Assert.True(Shown("SpringFish"));
        Assert.False(Shown("FisshileVisual"));
        Assert.Equal(2, Body.gravityScale);
        // 5 is fisshileEndJump.
        Assert.Equal(5, Body.linearVelocity.y);
    }

    [Fact]
    public void FisshileWaitsOutItsDelayAndIsRefusedAtOneHealth()
    {
        Unlock();
        Teleport(30, 0.5f);
        Run(5);
        Press("fisshile");
        Run(5);
        Press("fisshile");
        Run(15);
        Assert.True(Shown("FisshileVisual"));
        for (int i = 0; i < 2; i++)
        {
            Press("fisshile");
            Press("fisshile");
            Run(20);
        }
        Press("fisshile");
        // Three dashes have taken health from 4 through 3 and 2 down to 1, so this press is
        // refused and gravity stays 2.
        Assert.Equal(1, Flames);
        Press("fisshile");
        Assert.Equal(1, Flames);
        Assert.Equal(2, Body.gravityScale);
    }

    [Fact]
    public void BounceOffAStompedCoalie()
    {
        Run(5);
        var coalie = Find("Coalie");
        // The feet box starts at 1.3 and falls onto the head's top at 1.0.
        Teleport(coalie.transform.position.x, 1.8f);
        Run(30, () => !Shown("Coalie"));
        Assert.False(Shown("Coalie"));
        // 8 is bounceStrength; the next test expects powerBounceStrength, 12.
        Assert.Equal(8, Body.linearVelocity.y, 3);
    }

    [Fact]
    public void BounceIsStrongerWhileJumpIsHeld()
    {
        WalkTo(1.3f);
        Teleport(Find("Coalie").transform.position.x, 1.8f);
        Run(1);
        Press("jump");
        Run(30, () => !Shown("Coalie"));
        Assert.Equal(12, Body.linearVelocity.y, 3);
    }

    [Fact]
    public void DamageKnocksBackUntilDeathReloadsTheScene()
    {
        Run(5);
        var player = Level.player;
        // Each hit waits 60 frames (1.2 s), longer than invincDuration (1 s, 50 frames). After
        // four hits on four flames the scene reloads with a new player.
        for (int hit = 1; hit <= 4; hit++)
        {
            HitByCoalie();
            if (hit == 1)
            {
                Assert.Equal(3, Flames);
                // Knocked back and up, with no dash hop as it wasn't dashing
                Assert.True(Body.linearVelocity.x > 0 && Body.linearVelocity.y == 6);
            }
            Run(60);
        }
        Assert.NotSame(player, Level.player);
        Assert.Equal(4, Flames);
        Assert.Equal(0, At.x, 1);
    }

    [Fact]
    public void DamageLeavesTheGameInvincibleForAWhile()
    {
        Run(5);
        for (int hit = 0; hit < 2; hit++)
        {
            HitByCoalie();
            // The second hit, 11 frames after the first, falls inside the 50 frame invincibility.
            // The third, after 72 frames, falls outside it.
            Run(10);
        }
        Assert.Equal(3, Flames);
        Run(50);
        HitByCoalie();
        Assert.Equal(2, Flames);
    }

    [Fact]
    public void QuitInputQuitsTheApplication()
    {
        Press("quit");
        Assert.True(Application.quitting);
        Application.quitting = false;
    }

    [Fact]
    public void CoaliePatrolsAndTurnsAtAWall()
    {
        Run(5);
        var coalie = Find("Coalie").transform;
        var start = coalie.position.x;
        Run(300, () => coalie.localScale.x < 0);
        var turn = coalie.position.x;
        // The coalie walks left from 20 toward the fence at 14, whose right face is at 14.5.
        Assert.True(turn < start && turn > 14.5f);
        Run(30);
        Assert.True(coalie.position.x > turn);
    }

    [Fact]
    public void DashDestroysTheCoalieWhichDropsCoalThatHeals()
    {
        Unlock();
        var coalie = Find("Coalie");
        Teleport(coalie.transform.position.x - 3, 0.5f);
        Press("fisshile");
        Assert.Equal(3, Flames);
        Run(60, () => !Shown("Coalie"));
        Assert.False(Shown("FisshileVisual"));
        // The dropped coal appears where the coalie stood.
        Assert.Equal(coalie.transform.position.x, Engine.objects.Last(o => o.name == "Coal").transform.position.x, 3);
        Run(30);
        Assert.Equal("1", Level.coalCounter.text);
        Assert.Equal(4, Flames);
    }

    [Fact]
    public void LauncherFiresAFireballEachCooldown()
    {
        // A launchCooldown of 4 s is 200 frames, so one fireball is active after 210 frames and
        // two after 410.
        Run(210);
        Assert.Single(Engine.objects, o => o.name == "Fireball" && o.activeSelf);
        Run(200);
        Assert.Equal(2, Engine.objects.Count(o => o.name == "Fireball" && o.activeSelf));
    }

    [Fact]
    public void FireballFliesItsWayWithItsHitBox()
    {
        Run(250);
        var fireball = Find("Fireball");
        // -3 is moveSpeed 3 times direction -1.
        Assert.Equal(-3, fireball.GetComponent<Rigidbody2D>().linearVelocity.x);
        Assert.True(fireball.transform.position.x < 45);
        Assert.Equal(1, fireball.transform.localScale.x);
        Assert.NotNull(Find("HitBox", fireball));
        Assert.Null(Find("MirroredHitBox", fireball));
    }
}
