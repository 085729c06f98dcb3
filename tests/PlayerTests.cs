/*
 * Drives the host's player with scripted keys and mouse moves and checks the player's movement,
 * camera and owner-only parts. The movement tests check Movement_Controller state, velocity, drag
 * and gravity through walking, sprinting, jumping and wallrunning. The camera test checks the look
 * limits and which parts are enabled for the owner versus another player. Wallrunning sets up a
 * run along a wall, and Tilt reads the third component of the "look" vector from the status line
 * through Get.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static GameTests;
using static MenuTests;

public class PlayerTests
{
    [Fact]
    public void Walks_sprints_and_jumps_along_its_orientation()
    {
        var game = Hosting();
        var mc = Local<Movement_Controller>();
        // After this turn, pressing W moves the player along negative x at walking speed, from 4
        // to 6.5, while z stays at 0.
        game.Step("mouse:-45,0");
        game.Step("W x40");
        Assert.Equal(Movement_Controller.PlayerState.Walking, mc.state);
        Assert.InRange(mc.rb.velocity.x, -6.5f, -4);
        Assert.InRange(mc.transform.position.z, -0.01f, 0.01f);
        game.Step("W LeftShift x40");
        Assert.Equal(Movement_Controller.PlayerState.Sprinting, mc.state);
        Assert.InRange(mc.rb.velocity.x, -10.5f, -8);
        // Two frames after the jump the player is above 1.1 with drag below 1; after 100 frames it
        // has landed at y 1 and drag is back to 5.
        game.Step("Space x2");
        Assert.Equal(Movement_Controller.PlayerState.Airborne, mc.state);
        Assert.True(mc.transform.position.y > 1.1f && mc.rb.drag < 1);
        game.Step("x100");
        Assert.Equal(Movement_Controller.PlayerState.Walking, mc.state);
        Assert.Equal(1, mc.transform.position.y, 2);
        Assert.Equal(5, mc.rb.drag);
    }

    // Runs up beside the wall at x = 3, on the player's right, and jumps.
    static Runner Wallrunning()
    {
        var game = Hosting();
        // Strafes right for 30 frames toward the wall, jumps while holding right and forward, then
        // holds both for 10 frames.
        game.Step("D x30");
        game.Step("Space D W");
        game.Step("D W x10");
        return game;
    }

    [Fact]
    public void Wallruns_jumps_off_and_cools_down()
    {
        var game = Wallrunning();
        var mc = Local<Movement_Controller>();
        var wr = mc.GetComponent<global::Wallrunning>();
        Assert.Equal(Movement_Controller.PlayerState.Wallrunning, mc.state);
        // The wall is on the right, so left is false; the run sets speed 8 and drag 3 and carries
        // the player forward along z.
        Assert.False(wr.left);
        Assert.True(mc._speed == 8 && mc.rb.drag == 3 && mc.rb.velocity.z > 2);
        float gravity = mc._gravity;
        game.Step("D W x30");
        // Gravity grows the longer the run lasts, and the camera leans between 14.5 and 15
        // degrees.
        Assert.True(mc._gravity > gravity);
        Assert.InRange(Tilt(game), 14.5f, 15);
        // Jumping off pushes the player away from the wall along negative x and resets gravity to
        // 13.53.
        game.Step("Space W");
        Assert.Equal(Movement_Controller.PlayerState.Airborne, mc.state);
        Assert.True(mc.rb.velocity.x < -5 && mc._gravity == 13.53f);
        // Pressing into the wall again straight after the jump does not restart the run.
        game.Step("D W x10");
        Assert.NotEqual(Movement_Controller.PlayerState.Wallrunning, mc.state);
        game.Step("W x100");
        Assert.InRange(Tilt(game), 0, 0.1f);
    }

    static float Tilt(Runner game) => float.Parse(Get(game.Status, "look").Split(", ")[2].TrimEnd(')'));

    [Fact]
    public void Moving_away_from_the_wall_ends_the_run()
    {
        var game = Wallrunning();
        var mc = Local<Movement_Controller>();
        // Steering away from the wall ends the run in the air while the player is still moving
        // away from it.
        game.Step("A W");
        Assert.Equal(Movement_Controller.PlayerState.Airborne, mc.state);
        Assert.True(mc.rb.velocity.x < 0);
    }

    [Fact]
    public void Mouse_turns_the_view_within_limits_for_the_owner_only()
    {
        var game = Hosting();
        string status = game.Step("mouse:10,5");
        // Both mouse axes act on the view: the status shows the first look angle at 350 and the
        // second at 20, and the body yaw also at 20.
        Assert.Equal("(350.00, 20.00, 0.00)", Get(status, "look"));
        Assert.Equal("20.0", Get(status, "yaw"));
        // A large move stops the first look angle at 270 instead of carrying past it.
        Assert.StartsWith("(270.0", Get(game.Step("mouse:0,100"), "look"));
        var holder = Local<Camera_Controller>().transform;
        // The camera holder sits 0.45 above the player, the renderer on its second child is hidden
        // for the owner, and the cursor is locked.
        Assert.Equal(Local<Movement_Controller>().transform.position + Vector3.up * 0.45f, holder.position);
        Assert.False(holder.GetChild(1).GetComponent<Renderer>().enabled);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        game.Step("join:0,1,5 x2");
        // For the player who joined, the camera's first child is inactive and the bobbing and
        // ground animation scripts on its second child are disabled.
        var other = Object.FindObjectsOfType<Camera_Controller>().Single(c => !c.IsOwner).transform;
        Assert.False(other.GetChild(0).gameObject.activeInHierarchy);
        Assert.False(other.GetChild(1).GetComponent<Bobbing>().enabled || other.GetChild(1).GetComponent<Bobbing_Controller>().enabled
            || other.GetChild(1).GetComponent<GroundAnimations>().enabled);
    }
}
