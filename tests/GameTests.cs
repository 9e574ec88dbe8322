using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in's scene is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    static PlayerAction Player => Program.player;
    static GoblinAction Goblin => Program.goblin;
    static FlyingSword Sword => Program.sword;

    public GameTests()
    {
        Program.Build();
        Run(10);
    }

    static void Run(int frames, params KeyCode[] keys)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame(keys);
        }
    }

    static Vector3 At(Component part) => part.transform.position;

    [Fact]
    public void CameraFollowsThePlayerWithItsOffsets()
    {
        Run(30, KeyCode.D);
        Assert.Equal(At(Player).x, At(Program.cameraFollow).x, 4);
        Assert.Equal(At(Player).y + 1, At(Program.cameraFollow).y, 4);
        Assert.Equal(-10, At(Program.cameraFollow).z);
    }

    [Fact]
    public void RunsRightAndLeftAndFlips()
    {
        Run(20, KeyCode.D);
        Assert.InRange(At(Player).x, 1.1f, 1.2f);
        Assert.Equal(1, Player.ani.GetFloat("Speed"));
        Run(40, KeyCode.A);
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
        Assert.True(Player.rb.velocity.y > before + 1);
        Run(1);
        before = Player.rb.velocity.y;
        Run(1, KeyCode.W);
        Assert.True(Player.rb.velocity.y < before);
        Run(80);
        Assert.True(Player.isGrounded);
        Assert.False(Player.ani.GetBool("Jump") || Player.ani.GetBool("Sword Jump"));
        Run(1, KeyCode.W);
        Assert.True(Player.ani.GetBool("Jump"));
    }

    [Fact]
    public void CrouchesOnTheGroundOnly()
    {
        Run(20, KeyCode.LeftControl, KeyCode.D);
        Assert.True(Player.crouch);
        Assert.Equal(0.15f, Player.bc.size.y);
        Assert.Equal(0.4f, Player.GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(0.4f, At(Player).x, 1);
        Run(1, KeyCode.W);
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
        for (int i = 0; i < 150 && Player.hp == 10; i++)
        {
            Run(1, KeyCode.D);
        }
        Assert.Equal(7, Player.hp);
        Run(1, KeyCode.W);
        Run(10);
        Assert.False(Player.ani.GetBool("Jump"));
        Assert.Equal(7, Player.hp);
        Run(10, KeyCode.D);
        Run(1, KeyCode.W);
        Assert.True(Player.ani.GetBool("Jump"));
    }

    [Fact]
    public void StandingOnThePlatformStopsRunningUntilThePlayerLeavesIt()
    {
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
        Assert.InRange(x, 0.3f, 0.5f);
        Run(10);
        Assert.Equal(x, At(Goblin).x);
    }

    [Fact]
    public void GoblinSeesOnlyAheadWithinAggroRange()
    {
        Player.transform.position = At(Goblin) + new Vector3(-0.4f, 0, 0);
        Run(10);
        Assert.False(Goblin.ani.GetBool("Attack"));
        Player.transform.position = At(Goblin) + new Vector3(9, 0, 0);
        Run(10);
        Assert.False(Goblin.ani.GetBool("Chase"));
        Player.transform.position = At(Goblin) + new Vector3(7, 0, 0);
        Run(10);
        Assert.True(Goblin.ani.GetBool("Chase"));
    }
}
