/*
 * Builds scene 0 entirely in code. It sets which numbered layers may collide and lays out the
 * ground, walls and fences. It then places the player with its child boxes and visuals, the
 * upgrade and coal items, a coalie enemy and a fireball launcher, and fills each script's
 * serialized fields by name through reflection. Load registers Build as scene 0's builder and
 * builds it at once, so player and coalCounter point at the fresh scene before any frame runs.
 * Press turns a typed key into an input context for one of the player's handlers, and Status sums
 * up what is visible in one line.
 */
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

// Scene 0, built in code with the scripts as the editor would save it, and the keys that PlayerInput would send
public static class Level
{
    // The layers, and the pairs of them that meet
    const int Ground = 1, PlayerBody = 2, CoalieBody = 3, Items = 4, Hurt = 5, Damage = 6, Feet = 7, Head = 8, Mirror = 9, MirrorDetect = 10, Dash = 11, DashTarget = 12, Mirrored = 13;
    /// <summary>
    /// Each pair is written with the lower layer first, because Build only looks up pairs (a, b)
    /// with a &lt;= b. For example, (Hurt, Damage) is (5, 6) and makes those layers meet, while a
    /// pair written as (6, 5) would never be found.
    /// </summary>
    static readonly (int, int)[] meet = { (Ground, PlayerBody), (Ground, CoalieBody), (PlayerBody, Items), (Hurt, Damage), (Feet, Head), (Mirror, MirrorDetect), (Ground, Dash), (Dash, DashTarget) };
    /// <summary>
    /// These strings name both the visual objects and the PlayerMovement fields they fill, so
    /// fish[0], fish[1] and fish[2] follow this order.
    /// </summary>
    static readonly string[] visuals = { "RegularFish", "SpringFish", "FisshileVisual" };

    /// <summary>
    /// Both statics are replaced on every build, so after a reload they refer to the new scene's
    /// objects.
    /// </summary>
    public static PlayerMovement player;
    public static TextMeshProUGUI coalCounter;

    public static void Load()
    {
        // LoadScene only records the request; the explicit LoadRequested below builds the scene
        // now instead of at the end of the next frame.
        SceneManager.scenes[0] = Build;
        SceneManager.LoadScene(0);
        SceneManager.LoadRequested();
    }

    static void Build()
    {
        // Layers 0 through Mirrored are paired with themselves and each other. Any pair not listed
        // in meet is ignored, so layer 0 and Mirrored itself meet nothing.
        for (int a = 0; a <= Mirrored; a++)
        {
            for (int b = a; b <= Mirrored; b++)
            {
                Physics2D.IgnoreLayerCollision(a, b, !meet.Contains((a, b)));
            }
        }

        // Ground, the end walls, and a low fence each side of the coalie
        Box(null, "Ground", 25, -0.5f, 70, 1, Ground, false);
        // The ground spans x -10 to 60 with its top at y 0, and these walls stand just outside
        // both ends.
        Box(null, "Wall", -10.5f, 2, 1, 5, Ground, false);
        Box(null, "Wall", 60.5f, 2, 1, 5, Ground, false);
        Box(null, "Fence", 14, 0.5f, 1, 1, Ground, false);
        Box(null, "Fence", 26, 0.5f, 1, 1, Ground, false);

        // A 1 by 1 box centred at y 0.5 rests exactly on the ground's top at y 0.
        var body = Box(null, "Player", 0, 0.5f, 1, 1, PlayerBody, false);
        var rigidBody = body.AddComponent<Rigidbody2D>();
        rigidBody.linearDamping = 3;
        // Each visual is an empty child at the player's origin, so switching visuals never moves
        // anything.
        var fish = visuals.Select(name => Make(body.transform, name, 0, 0)).ToArray();
        // The mirror box is a 3 by 2 trigger that starts inactive. Its Mirror layer meets only
        // MirrorDetect, so it touches only the detectors on the coalie and the fireball.
        var mirror = Box(body.transform, "MirrorScale", 0, 0, 3, 2, Mirror, true);
        mirror.SetActive(false);
        var log = Make(body.transform, "Log", 0, 1.5f);
        coalCounter = Make(null, "CoalCounter", 0, 6).AddComponent<TextMeshProUGUI>();
        // Values come in name/value pairs. Ints such as 18 are converted by Set to the field's
        // type. The mask 1 << Ground is 2, which selects only the Ground layer.
        player = Set(body.AddComponent<PlayerMovement>(), "moveSpeed", 18, "jumpStrength", 10, "upgradedJumpStrength", 14,
            "bounceStrength", 8, "upgradedBounceStrength", 10, "powerBounceStrength", 12, "upgradedPowerBounceStrength", 15, "CancelJumpStrength", 2,
            "rigidBody", rigidBody, "gcpL", Make(body.transform, "GroundCheckL", -0.45f, -0.5f).transform, "gcpR", Make(body.transform, "GroundCheckR", 0.45f, -0.5f).transform,
            "isGroundLayer", (LayerMask)(1 << Ground), "maxDistanceForGroundCheck", 0.1f,
            "MirrorScaleDuration", 0.2f, "MirrorScaleCooldown", 0.6f, "mirrorScale", mirror, "mirrorScaleBounce", 6,
            "invincDuration", 1, "CoalUi", coalCounter, "damageLaunchUp", 6, "damageLaunchSide", 6, "RegularFish", fish[0], "SpringFish", fish[1], "FisshileVisual", fish[2],
            "fisshileSpeed", 12, "fisshileInitialDelay", 1.7f, "fisshileCooldown", 2, "fisshileEndJump", 5, "log", log);
        // Five flames are made at y 5, spaced one unit apart, and are wired to fields flame0 to
        // flame4.
        for (int i = 0; i < 5; i++)
        {
            // The campfire shows one flame a health point
            var flame = Make(null, "flame" + i, i, 5);
            // Only flame4 starts hidden, so a new scene shows four flames.
            flame.SetActive(i < 4);
            Set(player, "flame" + i, flame);
        }
        // The dash front sits 0.6 ahead of the fisshile visual on the Dash layer, which meets only
        // Ground and DashTarget.
        Set(Box(fish[2].transform, "FisshileFront", 0.6f, 0, 0.3f, 0.6f, Dash, true).AddComponent<FisshileCollideEnd>(), "player", player);
        Set(Box(body.transform, "HurtBox", 0, 0.1f, 0.8f, 0.6f, Hurt, true).AddComponent<PlayerHurtDetection>(), "player", player);
        Set(Box(body.transform, "Feet", 0, -0.5f, 0.8f, 0.2f, Feet, true).AddComponent<PlayerBounce>(), "player", player);
        // The four flags start false, and the four blank sprites are named log0 to log3.
        Set(body.AddComponent<PlayerUpgradeManager>(), "Log", log, "LogRenderer", log.AddComponent<SpriteRenderer>(), "player", player, "UpgradeBools", new bool[4],
            "Logs", Enumerable.Range(0, 4).Select(i => new Sprite { name = "log" + i }).ToArray());

        // The upgrades along the way: jump, spring, mirror scale, fisshile; a coal behind the start
        foreach (var (id, x) in new[] { (3, 2), (0, 5), (1, 8), (2, 11) })
        {
            // The tuples pair an upgrade id with its x position, so id 3 lies nearest the start at
            // x 2 and id 2 lies farthest at x 11.
            Item("Upgrade", x).AddComponent<ItemPickup>().UpgradeID = id;
        }
        Coal(-3);
        // Coal(0) returns the trigger child, so its parent, the whole coal object at x 0, becomes
        // the template dropped by the coalie.
        var coalPrefab = Coal(0).transform.parent.gameObject;
        // Hiding the template also takes its trigger out of physics, since only objects active in
        // hierarchy have boxes. Without this, it would touch the player standing at x 0.
        coalPrefab.SetActive(false);

        // The coalie starts at x 20, between the fences at 14 and 26.
        var coalie = Box(null, "Coalie", 20, 0.5f, 1, 1, CoalieBody, false);
        var coalieBody = coalie.AddComponent<Rigidbody2D>();
        coalieBody.linearDamping = 3;
        // With direction -1 the coalie walks left. Its wall check starts 0.6 to the left of its
        // centre and looks only for Ground, which covers both walls and fences.
        var enemy = Set(coalie.AddComponent<GroundEnemy>(), "moveSpeed", 6, "direction", -1, "rigidbody", coalieBody, "WallCheck", Make(coalie.transform, "WallCheck", -0.6f, 0).transform,
            "maxDistanceForWallCheck", 0.2f, "isWallLayer", (LayerMask)(1 << Ground), "MirrorFlipUpwardsLaunchForce", 8, "MirrorFlipSidewaysLaunchForce", 5);
        // The head meets the player's Feet box (Feet with Head).
        Box(coalie.transform, "Head", 0, 0.5f, 0.8f, 0.2f, Head, true).AddComponent<EnemyStomper>();
        // The hit box meets the player's HurtBox (Hurt with Damage).
        Box(coalie.transform, "HitBox", 0, -0.1f, 1.2f, 0.6f, Damage, true);
        Set(Box(coalie.transform, "MirrorDetector", 0, 0, 1, 1, MirrorDetect, true).AddComponent<CoalieMirror>(), "enemy", enemy);
        // The dash target meets FisshileFront and is handed the coal template as the item it
        // drops.
        Set(Box(coalie.transform, "DashTarget", 0, 0, 1.4f, 1, DashTarget, true).AddComponent<DestroyParentOnTrigger>(), "dropItem", true, "Item", coalPrefab);

        // The fireball is built once with gravity 0 and kept inactive as the template handed to
        // the launcher.
        var fireball = Make(null, "Fireball", 0, 0);
        var fireballBody = fireball.AddComponent<Rigidbody2D>();
        fireballBody.gravityScale = 0;
        // The mirrored hit box is on the Mirrored layer, which is in no meet pair, so in this
        // scene it collides with nothing.
        var flight = Set(fireball.AddComponent<Fireball>(), "moveSpeed", 3, "mirroredMoveSpeed", 5, "rigidBody", fireballBody, "direction", -1,
            "hitBox", Box(fireball.transform, "HitBox", 0, 0, 0.6f, 0.6f, Damage, true), "mirroredHiBox", Box(fireball.transform, "MirroredHitBox", 0, 0, 0.6f, 0.6f, Mirrored, true));
        Set(Box(fireball.transform, "MirrorDetector", 0, 0, 0.6f, 0.6f, MirrorDetect, true).AddComponent<FireBallMirror>(), "enemy", flight);
        fireball.SetActive(false);
        // The launcher stands at x 45 and y 0.8, and it launches from its own transform.
        var launcher = Make(null, "FireBallLauncher", 45, 0.8f);
        Set(launcher.AddComponent<FireBallLauncher>(), "fireball", fireball, "launchCooldown", 4, "launchPosition", launcher.transform);
    }

    // Sends a typed key to the player's input method, as PlayerInput would
    public static void Press(string key, InputActionPhase phase)
    {
        // A press carries (-1, 0) for "left" and (1, 0) for every other key, while a release
        // always carries a zero vector.
        var context = new InputAction.CallbackContext(phase, phase == InputActionPhase.Performed ? new Vector2(key == "left" ? -1 : 1, 0) : Vector2.zero);
        // Keys not listed here are ignored.
        switch (key)
        {
            case "left":
            case "right":
                player.MoveInput(context);
                break;
            case "jump":
                player.JumpInput(context);
                break;
            case "mirror":
                player.MirrorScaleInput(context);
                break;
            case "fisshile":
                player.FisshileInput(context);
                break;
            case "quit":
                player.ResetScene(context);
                break;
        }
    }

    public static string Status()
    {
        // Only objects active in hierarchy count, so hidden visuals, hidden flames and children of
        // hidden parents are left out.
        var shown = Engine.objects.Where(o => o.activeInHierarchy).ToList();
        // Root objects get their world position appended, for example "Coalie (20.00, 0.50)",
        // while children print only their name.
        string Names(params string[] names) => string.Join(" ", shown.Where(o => names.Contains(o.name)).Select(o => o.transform.parent == null ? o.name + " " + o.transform.position : o.name));
        return $"player {player.transform.position} {Names(visuals)}, flames {shown.Count(o => o.name.StartsWith("flame"))}, coal {coalCounter.text}, shown: {Names("MirrorScale", "Log")}; {Names("Coalie", "Fireball")}";
    }

    static GameObject Make(Transform parent, string name, float x, float y)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.parent = parent;
        // The parent is set first, so x and y are taken relative to it, or as world coordinates
        // when the parent is null.
        gameObject.transform.localPosition = new Vector3(x, y, 0);
        return gameObject;
    }

    static GameObject Box(Transform parent, string name, float x, float y, float width, float height, int layer, bool trigger)
    {
        var gameObject = Make(parent, name, x, y);
        gameObject.layer = layer;
        // The box is centred on the object, with width and height in the object's local units.
        var box = gameObject.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return gameObject;
    }

    // An item: a trigger child of its own object, on the ground
    static GameObject Item(string name, float x)
    {
        // The outer object stands at (x, 0.5). Its trigger child, a 0.6 square on the Items layer,
        // meets only PlayerBody and carries the "Item" tag.
        var item = Box(Make(null, name, x, 0.5f).transform, "Item", 0, 0, 0.6f, 0.6f, Items, true);
        item.tag = "Item";
        return item;
    }

    static GameObject Coal(float x)
    {
        var item = Item("Coal", x);
        // The coal's DestroyParentOnTrigger keeps its default field values.
        item.AddComponent<DestroyParentOnTrigger>();
        return item;
    }

    // Sets serialized fields by name, as the inspector would
    static T Set<T>(T target, params object[] fields)
    {
        for (int i = 0; i < fields.Length; i += 2)
        {
            // GetField searches the static type T. A name that matches no field makes it return
            // null, and the next line then throws.
            var field = typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // IConvertible values such as numbers, bools and strings are converted to the field's
            // type, so 18 becomes 18f for a float field. Objects, arrays and LayerMask values are
            // assigned as they are.
            field.SetValue(target, fields[i + 1] is IConvertible ? Convert.ChangeType(fields[i + 1], field.FieldType) : fields[i + 1]);
        }
        return target;
    }
}
