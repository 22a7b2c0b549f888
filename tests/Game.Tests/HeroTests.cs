using CommonTests;
using RenleTra;
using UnityEngine;
using Xunit;

// Hero area tests that need no game scene (the rest are in HeroGameTests.cs).
public class HeroTests : EngineTest
{
    [Fact]
    public void WeaponManager_table_gives_each_type_its_stats_and_the_best_affordable_type()
    {
        Assert.Equal(7, WeaponManager.getAmmoCount(WeaponManager.WeaponType.PISTOL));
        Assert.Equal(0.12f, WeaponManager.getFireRate(WeaponManager.WeaponType.AK47));
        Assert.Equal(9, WeaponManager.getPathLenght(WeaponManager.WeaponType.AK47));
        Assert.Equal(WeaponManager.WeaponType.AK47, WeaponManager.getAvailableWeapon(1200));
        Assert.Equal(WeaponManager.WeaponType.PISTOL, WeaponManager.getAvailableWeapon(-5));
    }

    static Camera MainCamera()
    {
        var cam = Make<Camera>("Main Camera", new Vector3(0, 0, -10));
        cam.tag = "MainCamera";
        return cam;
    }

    [Fact]
    public void TestPlayer_points_its_up_axis_at_the_mouse_and_thrusts_along_it()
    {
        MainCamera();
        var player = Build<TestPlayer>("Player", p => p.speed = 10);
        var rb = player.gameObject.AddComponent<Rigidbody2D>();
        // Mouse straight to the right of the player, on screen.
        Input.SetMousePosition(new Vector3(Screen.width, Screen.height / 2f, 0));
        Input.SetAxis("Vertical", 1);
        Frames(3);
        Assert.Equal(270f, player.transform.eulerAngles.z, 1);
        Assert.True(rb.velocity.x > 0.1f && Mathf.Abs(rb.velocity.y) < 0.01f, rb.velocity.ToString());
        NoErrors();
    }
}
