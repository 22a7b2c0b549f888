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

    [Fact]
    public void APCamera_follows_the_player_beyond_its_margins_and_stays_inside_its_bounds()
    {
        var cam = MainCamera();
        var player = Make("Player", Vector3.zero);
        var ap = cam.gameObject.AddComponent<APCamera>();
        ap.player = player.transform;
        ap.m_marginX = 1; ap.m_marginY = 1;

        player.transform.position = new Vector3(0.8f, 0, 0);
        Frames(5);
        Assert.Equal(0f, cam.transform.position.x);

        player.transform.position = new Vector3(4, 0, 0);
        Seconds(1);
        Assert.Equal(3f, cam.transform.position.x, 2);
        Assert.Equal(-10f, cam.transform.position.z);

        ap.CameraStop();
        player.transform.position = new Vector3(8, 0, 0);
        Seconds(1);
        Assert.Equal(3f, cam.transform.position.x, 2);

        // Bounds 20 wide: a 16:9 view of height 10 may move 10 - 8.9 = 1.1 from the centre.
        var box = Make<BoxCollider2D>("Bounds");
        box.size = new Vector2(20, 20);
        ap.bounds = box;
        ap.m_clampEnabled = true;
        ap.CameraStart();
        Seconds(1);
        Assert.Equal(10f - 5f * 1280f / 720f, cam.transform.position.x, 2);
        NoErrors();
    }
}
