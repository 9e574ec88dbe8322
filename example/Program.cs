// The engine's part for the game: builds the scene in code, then runs frames through the stand-in engine
// (stubs/UnityEngine) with the keys read from standard input, and prints what happens.
using System.Linq;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Filled by Build and read by Status and by the tests; each call to Build replaces all four
    /// with the parts of the new scene.
    /// </summary>
    public static PlayerAction player;
    public static GoblinAction goblin;
    public static FlyingSword sword;
    public static CameraFollow cameraFollow;

    public static void Main()
    {
        // Builds the scene once; after that, each input line is either gizmos or a key list with a
        // frame count, until standard input ends.
        Build();
        for (string line; (line = System.Console.ReadLine()) != null;)
        {
            // Empty entries are dropped, so extra spaces between or around the two words are
            // allowed.
            string[] words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
            KeyCode[] keys = null;
            int frames = 0;
            // The trimmed line is checked before any parsing, so gizmos with spaces around it
            // still counts.
            if (line.Trim() == "gizmos")
            {
                Engine.DrawGizmos();
                // Engine.DrawGizmos clears Gizmos.drawn first, so only this call's shapes are
                // printed, one per line.
                Gizmos.drawn.ForEach(System.Console.WriteLine);
            }
            else if (words.Length != 2 || !int.TryParse(words[1], out frames) || (keys = Keys(words[0])) == null)
            {
                // Keys is tried only after the count parses, because the conditions short-circuit;
                // a valid line such as W+D 10 holds W and D for ten frames.
                System.Console.WriteLine($"can't read \"{line}\": give the keys and the frames, such as W+D 10, or gizmos");
            }
            else
            {
                // A count of zero or below runs no frame, but the status is still printed.
                for (int i = 0; i < frames; i++)
                {
                    Engine.Frame(keys);
                }
                System.Console.WriteLine(Status());
            }
        }
    }

    /// <summary>KeyCode names joined by +, or - for none; null when a name is unknown.</summary>
    static KeyCode[] Keys(string text)
    {
        // A lone - means no keys and gives an empty array, so the frames run with nothing held.
        string[] names = text == "-" ? new string[0] : text.Split('+');
        // Every name must match a KeyCode name exactly, case included. W+D gives [W, D], while one
        // unknown name, as in W+Q, makes the whole result null.
        return names.All(name => System.Enum.IsDefined(typeof(KeyCode), name)) ? names.Select(System.Enum.Parse<KeyCode>).ToArray() : null;
    }

    static string Status()
    {
        Animator ani = player.ani;
        // Every FlyingSword in the scene is listed, so copies made during play appear alongside
        // the one from Build.
        string swords = string.Join(" ", Object.FindObjectsOfType<FlyingSword>().Select(s =>
            $"| sword {s.transform.position} z {s.transform.eulerAngles.z:F0} alpha {s.GetComponent<SpriteRenderer>().color.a}"));
        // Time.time advances at the end of each frame, so after N frames it reads N times 0.02;
        // after 50 frames it shows 1.00s.
        return $"{Time.time:F2}s | player {player.transform.position} hp {player.hp} {Facing(player.faceRight)}"
            + $" grounded {player.isGrounded} crouch {player.crouch} alpha {player.GetComponent<SpriteRenderer>().color.a}"
            + $" Speed {ani.GetFloat("Speed")} Jump {ani.GetBool("Jump")} Sword Jump {ani.GetBool("Sword Jump")}"
            + $" Crouch {ani.GetBool("Crouch")} Attacking {ani.GetBool("Attacking")} | camera {cameraFollow.transform.position}"
            + $" | goblin {goblin.transform.position} {Facing(goblin.faceRight)} Chase {goblin.ani.GetBool("Chase")}"
            + $" Attack {goblin.ani.GetBool("Attack")} {swords}";
    }

    static string Facing(bool right) => right ? "right" : "left";

    /// <summary>The scene: ground, a platform, the player, the camera, a goblin and one flying sword.</summary>
    public static void Build()
    {
        // NewScene empties the scene first, so Build can run again, as the tests do, without old
        // objects lingering.
        Engine.NewScene();
        // A fixed seed makes every random draw repeat from run to run.
        Random.InitState(7);
        // The ground spans x from -50 to 50 with its top at y 0. The platform spans x from -4 to
        // -2 with its top at y 0.6.
        Box("Ground", "Ground", new Vector3(0, -0.5f, 0), new Vector2(100, 1));
        Box("Platform", "Platform", new Vector3(-3, 0.55f, 0), new Vector2(2, 0.1f));

        GameObject body = Box("Animated Player", "Player", new Vector3(0, 0.16f, 0), new Vector2(0.129f, 0.2461f));
        body.layer = LayerMask.NameToLayer("Player");
        body.AddComponent<SpriteRenderer>();
        player = body.AddComponent<PlayerAction>();
        player.rb = body.AddComponent<Rigidbody2D>();
        // This reuses the BoxCollider2D that Box added instead of adding a second one.
        player.bc = body.GetComponent<BoxCollider2D>();
        // With this offset the collider's centre is at y 0.1278 and its bottom at 0.1278 -
        // 0.12305, about 0.005, just above the ground's top.
        player.bc.offset = new Vector2(-0.01029f, -0.0322f);
        player.ani = body.AddComponent<Animator>();
        body.AddComponent<Grounded>();
        player.speed = 3;
        player.crouchSpeed = 1;
        player.jumpSpeed = 5;
        player.swordJumpSpeed = 2;
        player.fallSpeed = 3;
        player.hp = 10;

        cameraFollow = new GameObject("Main Camera").AddComponent<CameraFollow>();
        cameraFollow.transform.position = new Vector3(0, 0, -10);
        cameraFollow.offsetY = 1;

        // A centre at 0.15 and a half height of 0.15 put the goblin's bottom exactly on the
        // ground's top.
        GameObject enemy = Box("Goblin", "Enemy", new Vector3(6, 0.15f, 0), new Vector2(0.2f, 0.3f));
        goblin = enemy.AddComponent<GoblinAction>();
        enemy.AddComponent<Rigidbody2D>();
        goblin.ani = enemy.AddComponent<Animator>();
        // This child sits 0.1 to the right of the goblin's centre; as a child, its world position
        // follows the goblin.
        goblin.castPoint = Child(enemy, "Cast Point", new Vector3(0.1f, 0, 0)).transform;
        goblin.player = body.transform;
        goblin.faceRight = true;
        goblin.speed = 2;
        goblin.aggroRange = 8;
        goblin.stopRange = 0.5f;
        goblin.hp = 10;

        GameObject blade = new GameObject("Flying Sword");
        blade.transform.position = new Vector3(-2, 3, 0);
        blade.AddComponent<SpriteRenderer>();
        sword = blade.AddComponent<FlyingSword>();
        sword.rb = blade.AddComponent<Rigidbody2D>();
        sword.rb.gravityScale = 0;
        sword.tr = blade.AddComponent<TrailRenderer>();
        sword.burstPS = Child(blade, "Burst", new Vector3(0, 0, 0)).AddComponent<ParticleSystem>();
        sword.spinPS = Child(blade, "Spin", new Vector3(0, 0, 0)).AddComponent<ParticleSystem>();
        GameObject route = Child(blade, "Route", new Vector3(0, 0, 0));
        // The points are offsets from the route, which sits at the sword's position, so P1 is at
        // (-2, 6) in the world.
        route.AddComponent<Route>().controlPoints = new[]
        {
            Child(route, "P0", new Vector3(0, 0, 0)).transform,
            Child(route, "P1", new Vector3(0, 3, 0)).transform,
            Child(route, "P2", new Vector3(1.44f, -3.84f, 0)).transform,
            Child(route, "P3", new Vector3(2.57f, -0.39f, 0)).transform,
        };
        sword.route = route.transform;
        sword.swordSpeed = 20;
        sword.floatSpeed = 3;
        sword.amplitude = 0.2f;
        sword.turnSpeed = 1.5f;
        sword.spinTime = 0.5f;
        player.sword = blade.transform;
    }

    static GameObject Box(string name, string tag, Vector3 position, Vector2 size)
    {
        var box = new GameObject(name) { tag = tag };
        box.transform.position = position;
        box.AddComponent<BoxCollider2D>().size = size;
        return box;
    }

    /// <summary>
    /// Parenting comes first because setting parent keeps the world position; a local position set
    /// before it would end up as a world position instead.
    /// </summary>
    static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = localPosition;
        return child;
    }
}
