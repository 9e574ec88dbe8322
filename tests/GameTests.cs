/*
 * Drives the built scene frame by frame through Engine.Frame and checks the player, camera, goblin
 * and flying swords through their positions, Rigidbody2D velocities, animator parameters and
 * sprite alpha. xUnit creates a new GameTests for each test, so the constructor rebuilds the scene
 * with Program.Build and runs ten idle frames before every test. Run holds one key set for a
 * number of frames, FramesUntil waits on a condition with a cap, and AssertFiresAtTheGoblin checks
 * where a sword is aimed. Tests that must see a sword's first frames call Program.Build again to
 * start from frame zero.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in's scene is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Shorthands for the parts made by the latest Program.Build.
    /// </summary>
    static PlayerAction Player => Program.player;
    static GoblinAction Goblin => Program.goblin;
    static FlyingSword Sword => Program.sword;

    public GameTests()
    {
        Program.Build();
        // Ten idle frames give every behaviour its Start call and let gravity settle the bodies
        // before the test acts.
        Run(10);
    }

    static void Run(int frames, params KeyCode[] keys)
    {
        for (int i = 0; i < frames; i++)
        {
            // Each frame gets the same keys, so a key counts as newly pressed only in the first
            // frame of a call, and not at all if the previous call held it too.
            Engine.Frame(keys);
        }
    }

    static Vector3 At(Component part) => part.transform.position;

    [Fact]
    public void CameraFollowsThePlayerWithItsOffsets()
    {
        Run(30, KeyCode.D);
        Assert.Equal(At(Player).x, At(Program.cameraFollow).x, 4);
        // The camera sits offsetY, which is 1, above the player, and keeps the z of -10 given in
        // Build.
        Assert.Equal(At(Player).y + 1, At(Program.cameraFollow).y, 4);
        Assert.Equal(-10, At(Program.cameraFollow).z);
    }

    [Fact]
    public void RunsRightAndLeftAndFlips()
    {
        Run(20, KeyCode.D);
        // At speed 3 for 20 frames of 0.02 s, the player covers at most 3 * 0.4 = 1.2 units from x
        // 0.
        Assert.InRange(At(Player).x, 1.1f, 1.2f);
        Assert.Equal(1, Player.ani.GetFloat("Speed"));
        Run(40, KeyCode.A);
        // Forty frames at the same speed cover 2.4 units, taking the player from about 1.2 to
        // about -1.2.
        Assert.InRange(At(Player).x, -1.2f, -1.1f);
        Assert.False(Player.faceRight);
        Assert.True(Player.transform.localScale.x < 0);
    }

    [Fact]
    public void JumpsSwordJumpsOnceAndLandingResetsBoth()
    {
        Run(1, KeyCode.W);
        Run(5);
        Assert.True(Player.ani.GetBool("Jump"));
        Assert.False(Player.isGrounded);
        float before = Player.rb.velocity.y;
        Run(1, KeyCode.W);
        Assert.True(Player.ani.GetBool("Sword Jump"));
        // The second press in the air is expected to add more than 1 to the upward speed.
        Assert.True(Player.rb.velocity.y > before + 1);
        Run(1);
        before = Player.rb.velocity.y;
        Run(1, KeyCode.W);
        // A third press adds nothing, so only gravity acts and the upward speed drops.
        Assert.True(Player.rb.velocity.y < before);
        Run(80);
        Assert.True(Player.isGrounded);
        Assert.False(Player.ani.GetBool("Jump") || Player.ani.GetBool("Sword Jump"));
        // Off a ledge without jumping, W does nothing until the player lands.
        Player.transform.position += new Vector3(0, 1, 0);
        Run(5);
        Run(1, KeyCode.W);
        Assert.False(Player.ani.GetBool("Jump"));
        Run(80);
        Run(1, KeyCode.W);
        Assert.True(Player.ani.GetBool("Jump"));
    }

    [Fact]
    public void CrouchesOnTheGroundOnly()
    {
        Run(20, KeyCode.LeftControl, KeyCode.D);
        Assert.True(Player.crouch);
        // 0.15 is the crouched collider height, compared with the 0.2461 set in Build.
        Assert.Equal(0.15f, Player.bc.size.y);
        Assert.Equal(0.4f, Player.GetComponent<SpriteRenderer>().color.a);
        // crouchSpeed 1 for 20 frames of 0.02 s gives 0.4 units, checked to one decimal place.
        Assert.Equal(0.4f, At(Player).x, 1);
        Run(1, KeyCode.W);
        // LeftControl held just after a jump must not crouch while the player is airborne.
        Run(3, KeyCode.LeftControl);
        Assert.False(Player.crouch);
        Assert.Equal(0.2461f, Player.bc.size.y);
        Assert.Equal(1, Player.GetComponent<SpriteRenderer>().color.a);
    }

    [Fact]
    public void AttackingStopsRunning()
    {
        Run(10, KeyCode.Mouse0, KeyCode.D);
        Assert.True(Player.ani.GetBool("Attacking"));
        Assert.Equal(0, At(Player).x);
    }

    [Fact]
    public void TouchingTheGoblinCostsThreeHpOnceAndBlocksJumping()
    {
        // Steps right one frame at a time, for at most 150 frames, and stops the frame hp first
        // changes.
        for (int i = 0; i < 150 && Player.hp == 10; i++)
        {
            Run(1, KeyCode.D);
        }
        Assert.Equal(7, Player.hp);
        Run(1, KeyCode.W);
        Run(10);
        Assert.False(Player.ani.GetBool("Jump"));
        // Still 10 - 3 = 7 after ten more frames, so the hit is not taken again while the two keep
        // touching.
        Assert.Equal(7, Player.hp);
        Run(10, KeyCode.D);
        Run(1, KeyCode.W);
        Assert.True(Player.ani.GetBool("Jump"));
    }

    [Fact]
    public void StandingOnThePlatformStopsRunningUntilThePlayerLeavesIt()
    {
        // About 1.2 units left of x 0, then a jump carries the player toward the platform, which
        // spans x -4 to -2 with its top at 0.6.
        Run(20, KeyCode.A);
        Run(1, KeyCode.W, KeyCode.A);
        Run(45, KeyCode.A);
        float x = At(Player).x;
        Run(20, KeyCode.A);
        Assert.False(Player.canRun);
        Assert.Equal(x, At(Player).x);
        Run(1, KeyCode.W);
        Run(10, KeyCode.A);
        Assert.True(Player.canRun);
        Assert.True(At(Player).x < x - 0.3f);
    }

    [Fact]
    public void GoblinPatrolsSpotsChasesAndAttacks()
    {
        // 130 frames is 2.6 s of patrol, after which the goblin is expected back at x 6 facing
        // right.
        Run(130);
        Assert.True(Goblin.faceRight);
        Assert.Equal(6, At(Goblin).x);
        Run(20);
        Assert.False(Goblin.faceRight);
        Assert.True(Goblin.ani.GetBool("Chase"));
        Assert.True(At(Goblin).x < 6);
        Run(150);
        Assert.True(Goblin.ani.GetBool("Attack"));
        Assert.False(Goblin.ani.GetBool("Chase"));
        float x = At(Goblin).x;
        // The goblin stops about stopRange, 0.5, short of the player, who stays near x 0.
        Assert.InRange(x, 0.3f, 0.5f);
        Run(10);
        Assert.Equal(x, At(Goblin).x);
    }

    [Fact]
    public void GoblinSeesOnlyAheadWithinAggroRange()
    {
        // The player is 0.4 behind a goblin facing right, inside stopRange, yet no attack is
        // expected because it looks ahead only.
        Player.transform.position = At(Goblin) + new Vector3(-0.4f, 0, 0);
        Run(10);
        Assert.False(Goblin.ani.GetBool("Attack"));
        // Nine units ahead is past aggroRange 8; the seven units below is within it.
        Player.transform.position = At(Goblin) + new Vector3(9, 0, 0);
        Run(10);
        Assert.False(Goblin.ani.GetBool("Chase"));
        Player.transform.position = At(Goblin) + new Vector3(7, 0, 0);
        Run(10);
        Assert.True(Goblin.ani.GetBool("Chase"));
    }

    static int FramesUntil(System.Func<bool> done)
    {
        int frames = 0;
        // The wait is capped at 200 frames, so an unmet condition ends it and 200 is returned.
        for (; !done() && frames < 200; frames++)
        {
            Run(1);
        }
        return frames;
    }

    static void AssertFiresAtTheGoblin(FlyingSword sword)
    {
        Vector3 toGoblin = At(Goblin) - At(sword);
        // The expected velocity is the unit vector toward the goblin times swordSpeed, which is 20
        // from Build, checked on each axis to 2 decimal places.
        Assert.Equal(toGoblin.x / toGoblin.magnitude * sword.swordSpeed, sword.rb.velocity.x, 2);
        Assert.Equal(toGoblin.y / toGoblin.magnitude * sword.swordSpeed, sword.rb.velocity.y, 2);
    }

    [Fact]
    public void XSummonsASwordThatHuntsOnItsOwn()
    {
        Run(1, KeyCode.X);
        // Single fails unless exactly one sword other than Program.sword exists.
        FlyingSword copy = Object.FindObjectsOfType<FlyingSword>().Single(s => s != Sword);
        Vector3 offset = At(copy) - At(Player);
        Assert.InRange(offset.x, -8, 7);
        Assert.Equal(System.MathF.Round(offset.y), offset.y, 4);
        // Instantiate remaps fields, so the copy's route must hang under the copy, not under the
        // sword from Build.
        Assert.Same(copy.transform, copy.route.parent);
        Run(1);
        Assert.True(copy.burstPS.isPlaying);
        AssertFiresAtTheGoblin(copy);
    }

    [Fact]
    public void SwordFiresFliesPastCurvesBackAndFiresAgain()
    {
        // Rebuilding lets the sword's first frame be observed, since the constructor already spent
        // ten.
        Program.Build();
        Vector3 start = At(Sword), goblin = At(Goblin);
        Run(1);
        Assert.True(Sword.burstPS.isPlaying);
        AssertFiresAtTheGoblin(Sword);
        FramesUntil(() => Sword.rb.velocity.magnitude == 0);
        Assert.True((At(Sword) - start).magnitude > (goblin - start).magnitude);
        // Stopped a little over turnDist (5 or 6) past the goblin; the curve's first step has begun.
        Assert.InRange((At(Sword) - goblin).magnitude, 4.5f, 7);
        Vector3 stop = At(Sword);
        // 33 to 36 frames, that is 0.66 to 0.72 s, pass before it moves again.
        Assert.InRange(FramesUntil(() => Sword.rb.velocity.magnitude > 0), 33, 36);
        Assert.True((At(Sword) - stop).magnitude > 1);
        AssertFiresAtTheGoblin(Sword);
    }

    [Fact]
    public void SwordTurnsToTheNextEnemyWhenItsTargetIsDestroyed()
    {
        Program.Build();
        // The new goblin at x 2 is about 4.9 from the sword at (-2, 3), against about 8.5 for the
        // one at x 6.
        GoblinAction nearer = Object.Instantiate(Goblin, new Vector3(2, 0.15f, 0), Quaternion.identity);
        Run(1);
        Object.Destroy(nearer.gameObject);
        Run(2);
        AssertFiresAtTheGoblin(Sword);
    }

    [Fact]
    public void SwordFloatsAndBobsWithNoEnemyWithin20Units()
    {
        Program.Build();
        // At x 30 the goblin is far out of range. After 26 frames, 0.52 s, the sword is expected
        // at 3 + amplitude = 3.2.
        Goblin.transform.position = new Vector3(30, 0, 0);
        Run(26);
        Assert.Equal(3 + Sword.amplitude, At(Sword).y, 1);
        Run(79);
        Assert.Equal(3, At(Sword).y, 1);
        Assert.Equal(-2, At(Sword).x);
        Assert.Equal(0, Sword.transform.eulerAngles.z);
    }

    [Fact]
    public void CGathersTheSwordsInFrontOfThePlayerEvenMidCurve()
    {
        // Wait until the sword stops past the goblin, then go 5 frames into the curve before
        // pressing C.
        FramesUntil(() => Sword.rb.velocity.magnitude == 0);
        Run(5);
        Run(1, KeyCode.C);
        Vector3 held = At(Sword);
        Run(15);
        Assert.Equal(held, At(Sword));
        Run(35);
        // The sword is expected 4 units to the right of the player.
        Assert.True((At(Player) + new Vector3(4, 0, 0) - At(Sword)).magnitude < 0.001f);
        Assert.True(Sword.spinPS.isPlaying);
        Assert.InRange(FramesUntil(() => Sword.rb.velocity.magnitude > 0), 40, 80);
        AssertFiresAtTheGoblin(Sword);
    }

    [Fact]
    public void SwordsFadeWhileThePlayerCrouches()
    {
        Run(1, KeyCode.X);
        Run(2, KeyCode.LeftControl);
        Assert.All(Object.FindObjectsOfType<FlyingSword>(), s => Assert.Equal(0.4f, s.GetComponent<SpriteRenderer>().color.a));
        Run(1);
        Assert.All(Object.FindObjectsOfType<FlyingSword>(), s => Assert.Equal(1, s.GetComponent<SpriteRenderer>().color.a));
    }

    [Fact]
    public void RoutePreviewDrawsTwentyOneSpheresAlongTheCurveAndTwoHandles()
    {
        Transform[] points = Sword.route.GetComponent<Route>().controlPoints;
        Engine.DrawGizmos();
        // 21 spheres run from P0 to P3, followed by the handle lines P0-P1 and P2-P3 at indexes 21
        // and 22.
        Assert.Equal(21, Gizmos.drawn.Count(shape => shape.StartsWith("sphere")));
        Assert.Equal($"sphere {points[0].position} radius 0.25", Gizmos.drawn[0]);
        Assert.Equal($"sphere {points[3].position} radius 0.25", Gizmos.drawn[20]);
        Assert.Equal($"line {points[0].position} {points[1].position}", Gizmos.drawn[21]);
        Assert.Equal($"line {points[2].position} {points[3].position}", Gizmos.drawn[22]);
    }
}
