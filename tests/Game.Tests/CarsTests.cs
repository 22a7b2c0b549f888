using System.Linq;
using RenleTra;
using UnityEngine;
using Xunit;

public class CarsTests : EngineTest
{
    static float Forward(Component c) => c.transform.InverseTransformDirection(c.GetComponent<Rigidbody2D>().velocity).y;

    static TDTire Tire(GameObject car, string name, float x, float y)
    {
        var t = Child(car, name, typeof(Rigidbody2D), typeof(HingeJoint2D), typeof(TDTire));
        t.transform.localPosition = new Vector3(x, y, 0);
        return t.GetComponent<TDTire>();
    }

    static TDCar MakeTDCar() => Build<TDCar>("TDCar", c =>
    {
        c.gameObject.AddComponent<Rigidbody2D>();
        c.fwdLTire = Tire(c.gameObject, "FL", -1, 1);
        c.fwdRTire = Tire(c.gameObject, "FR", 1, 1);
        c.LTire = Tire(c.gameObject, "RL", -1, -1);
        c.RTire = Tire(c.gameObject, "RR", 1, -1);
        c.selfRun = true;
    });

    static Car2DV5 MakeCar2DV5() => Build<Car2DV5>("Car2DV5", c =>
    {
        c.gameObject.AddComponent<Rigidbody2D>();
        c.engine = new EngineV5 { force = new SpeedValue { maxValue = 10, speed = 5, speedDown = 20 }, maxSpeed = 3, maxReverseSpeed = 2 };
        c.steeringGear = new SteeringGear5 { l_fwdWheel = Child(c.gameObject, "LW"), r_fwdWheel = Child(c.gameObject, "RW"), turn = new SpeedValue { maxValue = 30, speed = 90 } };
        c.selfRun = true;
    });

    [Fact]
    public void TestWeel01_throttle_pushes_forward_steering_spins_and_coasting_feeds_speed_back()
    {
        var rb = Make("Wheel", default, typeof(Rigidbody2D), typeof(TestWeel01)).GetComponent<Rigidbody2D>();
        Input.SetAxis("Vertical", 1);
        Seconds(1f);
        Assert.InRange(Forward(rb), 0.85f, 0.95f);

        Input.SetAxis("Vertical", 0);
        Input.SetAxis("Horizontal", 1);
        float before = Forward(rb);
        Seconds(0.5f);
        Assert.Equal(-45f, rb.angularVelocity, 0);
        Assert.True(rb.rotation < -20f);
        Assert.True(Forward(rb) > before);
        NoErrors();
    }

    [Fact]
    public void TDCar_drives_all_tires_steers_front_ones_within_the_limit_and_stops_pushing_at_top_speed()
    {
        var car = MakeTDCar();
        car.StartCar();
        Assert.Equal(4, Logs.Count(l => l == "HingeJoint2D refresh"));

        Input.SetAxis("Vertical", 1);
        Seconds(1f);
        Assert.Equal(1f, car.AccelInput);
        foreach (var t in new[] { car.fwdLTire, car.fwdRTire, car.LTire, car.RTire })
            Assert.InRange(Forward(t), 20f, 30f);

        Input.SetAxis("Horizontal", 1);
        Seconds(0.5f);
        float wheels = car.GetComponent<Rigidbody2D>().rotation - car.fwdLTire.GetComponent<Rigidbody2D>().rotation;
        Assert.InRange(wheels, car.maxWheelAngle - 1, car.maxWheelAngle + 5);
        Assert.Equal(0f, car.GetComponent<Rigidbody2D>().rotation - car.LTire.GetComponent<Rigidbody2D>().rotation, 3);

        Input.SetAxis("Horizontal", 0);
        Frames(3);
        Assert.Equal(car.GetComponent<Rigidbody2D>().rotation, car.fwdLTire.GetComponent<Rigidbody2D>().rotation, 3);

        // No joints carry the body here: give it top speed, and the tires get no more drive.
        car.GetComponent<Rigidbody2D>().velocity = Vector2.up * car.maxSpeed;
        Frames(2);
        float speed = Forward(car.RTire);
        Frames(10);
        Assert.Equal(1f, car.SpeedFactor);
        Assert.Equal(speed, Forward(car.RTire), 3);
        NoErrors();
    }

    [Fact]
    public void Car2DV5_engine_force_ramps_with_throttle_holds_past_max_speed_and_falls_on_release()
    {
        var car = MakeCar2DV5();
        Input.SetAxis("Vertical", 1);
        Seconds(0.5f);
        Assert.Contains("StartTrottle", Logs);
        Assert.InRange(car.engine.force.CurValue, 2f, 3f);
        Assert.True(Forward(car) > 0.3f);

        Seconds(1.5f);
        Assert.Contains("StopEnd01", Logs);
        float held = car.engine.force.CurValue;
        Assert.InRange(held, 5f, 6f);
        Assert.True(Forward(car) > car.engine.maxSpeed);
        Seconds(0.5f);
        Assert.Equal(held, car.engine.force.CurValue);

        Input.SetAxis("Vertical", 0);
        Seconds(0.5f);
        Assert.Contains("StopTrottle", Logs);
        Assert.Equal(0f, car.engine.force.CurValue);
        NoErrors();
    }

    [Fact]
    public void SteeringGear5_turns_the_body_and_wheels_within_the_limit_and_straightens_on_release()
    {
        var car = MakeCar2DV5();
        var body = car.GetComponent<Rigidbody2D>();
        var wheel = car.steeringGear.l_fwdWheel.transform;
        body.velocity = Vector2.up * 2;
        Input.SetAxis("Horizontal", 1);
        Frames(3);
        Assert.Equal(-90f, body.angularVelocity, 0);
        Seconds(0.8f);
        Assert.Equal(330f, wheel.localEulerAngles.z, 2);
        Assert.Equal(wheel.localEulerAngles, car.steeringGear.r_fwdWheel.transform.localEulerAngles);

        Input.SetAxis("Horizontal", 0);
        Frames(3);
        Assert.Equal(0f, body.angularVelocity);
        Assert.Equal(0f, wheel.localEulerAngles.z);
        NoErrors();
    }

    [Fact]
    public void SteeringGear5_turn_rate_scales_below_speed_1_and_is_zero_near_standstill()
    {
        var car = MakeCar2DV5();
        var body = car.GetComponent<Rigidbody2D>();
        Input.SetAxis("Horizontal", 1);
        body.velocity = Vector2.up * 0.5f;
        Frames(2);
        Assert.Equal(-45f, body.angularVelocity, 0);

        body.velocity = Vector2.up * 0.1f;
        Frames(2);
        Assert.Equal(0f, body.angularVelocity);
    }
}
