/*
 * Drives a hosted game with scripted input steps and checks the gun: fire rate, no firing while
 * sprinting, team damage, death and respawn, reloading, aiming, and the recoil, sway, bobbing and
 * pose parts. Each test builds its own game through Hosting or Facing, then reads state from the
 * local Weapon_Controller, the players' health, or the named child transforms that Part looks up.
 * Angle and Near give tolerant checks of rotations and positions, since the parts ease toward
 * their targets.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static GameTests;

public class GunTests
{
    // The host with another player standing 5 ahead of it, in the line of fire.
    static Runner Facing(string clicks = "Host")
    {
        var game = Hosting(clicks);
        game.Step("join:0,1,5 x2");
        return game;
    }

    /// <summary>
    /// Returns the first child transform of the local weapon controller with that name; First
    /// throws if no child has it.
    /// </summary>
    static Transform Part(string name) => Local<Weapon_Controller>().GetComponentsInChildren<Transform>().First(t => t.gameObject.name == name);

    // The largest of a rotation's angles from rest, and whether two positions are within 0.01.
    static float Angle(Quaternion q) => new[] { q.eulerAngles.x, q.eulerAngles.y, q.eulerAngles.z }.Max(a => System.Math.Min(a, 360 - a));
    static bool Near(Vector3 a, Vector3 b) => (a - b).magnitude < 0.01f;

    [Fact]
    public void Shoots_at_the_fire_rate_while_not_sprinting()
    {
        var game = Facing();
        var gun = Local<Weapon_Controller>().current;
        // Holding fire for 25 frames leaves 7 of 10 rounds, so three shots went off, and the
        // target at 25 health means each hit took 25.
        game.Step("Mouse0 x25");
        Assert.Equal(7, gun.currentMagAmmo);
        Assert.Equal(25, Player(1).health.Value);
        // While sprinting, 15 frames of held fire spend nothing, so the count stays at 7.
        game.Step("Mouse0 W LeftShift x15");
        Assert.Equal(7, gun.currentMagAmmo);
        gun.isSingleFire = true;
        // Releases the trigger first, so the next press counts as a new press.
        game.Step("x20");
        game.Step("Mouse0 x20");
        // The trigger stays held across both steps, so only one shot fires and one round is spent,
        // from 7 to 6.
        game.Step("Mouse0 x20");
        Assert.Equal(6, gun.currentMagAmmo);
    }

    [Fact]
    public void Team_deathmatch_damages_the_other_team_only()
    {
        var game = Facing("Teams Host");
        game.Step("Mouse0");
        Assert.Equal(75, Player(1).health.Value);
        // Moves the first target out of the line of fire, so the next shot can only reach the
        // newly joined player.
        Player(1).transform.position = new Vector3(0, 1, 50);
        game.Step("join:0,1,5 x12");
        game.Step("Mouse0");
        // The shot still spends a round, leaving 9, but Player(2) keeps all 100 health.
        Assert.Equal(9, Local<Weapon_Controller>().current.currentMagAmmo);
        Assert.Equal(100, Player(2).health.Value);
    }

    [Fact]
    public void Health_at_zero_respawns_the_player_with_full_health()
    {
        var game = Facing();
        // Thirty frames give three hits, from 100 down to 25.
        game.Step("Mouse0 x30");
        Assert.Equal(25, Player(1).health.Value);
        // Ten more frames give the fourth hit, which takes health to zero, and the player comes
        // back at 100 on one of the spawn points.
        game.Step("Mouse0 x10");
        Assert.Equal(100, Player(1).health.Value);
        Assert.Contains(Player(1).transform.position, GameManager.singleton.spawns.Select(s => s.position));
    }

    [Fact]
    public void Reload_spins_the_parts_then_fills_the_magazine()
    {
        var game = Hosting();
        var wc = Local<Weapon_Controller>();
        // With a full magazine, R starts no reload.
        game.Step("R");
        Assert.False(wc.isReloading);
        game.Step("Mouse0");
        game.Step("R");
        Assert.True(wc.isReloading && !wc.GetComponentInChildren<Bobbing>().enabled);
        // Firing during the reload spends nothing, and the cylinder part is already turning.
        game.Step("Mouse0 x10");
        Assert.Equal(9, wc.current.currentMagAmmo);
        Assert.NotEqual(0, Part("Cylinder").localRotation.eulerAngles.z);
        // By frame 30 of the reload the magazine is full again and bobbing is back on.
        game.Step("x20");
        Assert.True(!wc.isReloading && wc.GetComponentInChildren<Bobbing>().enabled);
        Assert.Equal(10, wc.current.currentMagAmmo);
    }

    [Fact]
    public void Aiming_narrows_the_view_poses_the_gun_and_fades_the_crosshair()
    {
        var game = Hosting();
        // After 40 frames of aiming, the view has narrowed to 60, the crosshair has faded out and
        // the gun has reached its aim pose; 40 frames without aiming restore 90.
        string status = game.Step("Mouse1 x40");
        Assert.Contains("aiming=True fov=60.0 crosshair=0.00", status);
        Assert.True(Near(new Vector3(0, -0.15f, 0.4f), Part("Pose").localPosition));
        Assert.Contains("aiming=False fov=90.0", game.Step("x40"));
    }

    [Fact]
    public void Recoil_sway_bobbing_and_poses_follow_the_play()
    {
        var game = Hosting();
        game.Step("Mouse0");
        // A single shot tilts the recoil part by more than 0.1 degrees, and 100 idle frames settle
        // it below 0.05.
        float kick = Angle(Part("Recoil").localRotation);
        Assert.True(kick > 0.1f);
        game.Step("x100");
        Assert.True(Angle(Part("Recoil").localRotation) < 0.05f);

        game.Step("mouse:5,0");
        float sway = Angle(Part("Sway").localRotation);
        game.Step("x50");
        // The same mouse move while aiming sways the gun less than half as much as from the hip,
        // but still some.
        game.Step("Mouse1 mouse:5,0");
        Assert.InRange(Angle(Part("Sway").localRotation), 0.01f, sway * 0.5f);

        game.Step("W x10");
        Assert.True(Part("Bobbing").localPosition.magnitude > 0.005f);
        // Forty frames of sprinting bring the pose to its sprint offset.
        game.Step("W LeftShift x40");
        Assert.True(Near(new Vector3(0.2f, -0.3f, 0.4f), Part("Pose").localPosition));
        // In the air the pose rises above -0.25 and bobbing dies down.
        game.Step("Space x30");
        Assert.True(Part("Pose").localPosition.y > -0.25f);
        Assert.True(Part("Bobbing").localPosition.magnitude < 0.005f);
    }
}
