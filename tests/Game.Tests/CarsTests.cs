/*
 * Drives the game's 2D car controllers through the test engine loop and checks speed, turning,
 * sounds and logged events. Each test builds a car with a Rigidbody2D and its parts, sets input
 * axes or keys, advances frames or seconds, then asserts on the body and on SoundManager sources.
 * Car<T> calls Sounds first, so the car's engine id 1 and brake id 2 match sound groups whose
 * AudioSource the tests poll through Source. Forward measures speed along the body's own up axis,
 * so a positive value means driving ahead and a negative value means reversing.
 */
using System.Linq;
using RenleTra;
using UnityEngine;
using Xunit;

public class CarsTests : EngineTest
{
    /// <summary>
    /// The world velocity is turned into the object's local frame and its y part is kept. For
    /// example, a car rotated so its up faces world right and moving at world (3, 0) reads 3.
    /// </summary>
    static float Forward(Component c) => c.transform.InverseTransformDirection(c.GetComponent<Rigidbody2D>().velocity).y;

    static TDTire Tire(GameObject car, string name, float x, float y)
    {
        // Each tire is built under the car with its own Rigidbody2D, HingeJoint2D and TDTire.
        var t = Child(car, name, typeof(Rigidbody2D), typeof(HingeJoint2D), typeof(TDTire));
        // The offset is local to the car, so tires keep their corner relative to the body wherever
        // the car starts.
        t.transform.localPosition = new Vector3(x, y, 0);
        return t.GetComponent<TDTire>();
    }

    static TDCar MakeTDCar() => Build<TDCar>("TDCar", c =>
    {
        c.gameObject.AddComponent<Rigidbody2D>();
        // The tires sit at the four corners: fronts at y = 1, rears at y = -1, lefts at x = -1 and
        // rights at x = 1.
        c.fwdLTire = Tire(c.gameObject, "FL", -1, 1);
        c.fwdRTire = Tire(c.gameObject, "FR", 1, 1);
        c.LTire = Tire(c.gameObject, "RL", -1, -1);
        c.RTire = Tire(c.gameObject, "RR", 1, -1);
        c.selfRun = true;
    });

    static Car2DV5 MakeCar2DV5() => Build<Car2DV5>("Car2DV5", c =>
    {
        c.gameObject.AddComponent<Rigidbody2D>();
        // The force ramps up at 5 per second to a cap of 10 and falls at 20 per second. The later
        // assertions trace these values: 0.5 s of throttle gives about 2.5, and 0.5 s of release
        // from about 5.5 reaches 0.
        c.engine = new EngineV5 { force = new SpeedValue { maxValue = 10, speed = 5, speedDown = 20 }, maxSpeed = 3, maxReverseSpeed = 2 };
        // Both front wheels share one turn value, which changes at 90 degrees per second and is
        // capped at 30. The steering test therefore expects 330, which is -30 as a local z angle.
        c.steeringGear = new SteeringGear5 { l_fwdWheel = Child(c.gameObject, "LW"), r_fwdWheel = Child(c.gameObject, "RW"), turn = new SpeedValue { maxValue = 30, speed = 90 } };
        c.selfRun = true;
    });

    // Main camera, settings, and a SoundManager with engine (1) and brake (2) sound groups.
    static void Sounds()
    {
        // The tag lets Camera.main find this camera.
        Make<Camera>("Main Camera").tag = "MainCamera";
        // A fresh GlobalParams is set so the settings singleton has parameters before any car or
        // sound code reads them.
        Singleton<GameSettings>.Instance.GlobalParams = ScriptableObject.CreateInstance<GlobalParams>();
        Build<SoundManager>("SoundManager", s =>
        {
            s.maxSoundRadius = 1000;
            // Only ids 1 and 2 are registered, matching engineSound_Id and brakingSound_Id in
            // Car<T>. Each clip is 44100 mono samples at 44100 Hz, which is one second long.
            foreach (int id in new[] { 1, 2 })
                s.sound_List.Add(new SoundManager.SoundGroup { sound_id = id, soundName = "s" + id, createSource = true, audioClip = AudioClip.Create("s" + id, 44100, 1, 44100, false) });
        });
    }

    /// <summary>
    /// First throws InvalidOperationException when no group has the id, so a missing sound fails
    /// the test at once.
    /// </summary>
    static AudioSource Source(int id) => SoundManager.instance.sound_List.First(g => g.sound_id == id).Source;

    /// <summary>
    /// Sounds runs before the car is built. The optional setup runs last, so a test's own values
    /// override the defaults set here.
    /// </summary>
    static T Car<T>(System.Action<T> setup = null) where T : BasePhysCar2D
    {
        Sounds();
        return Build<T>("Car", c =>
        {
            c.gameObject.AddComponent<Rigidbody2D>();
            c.selfRun = true;
            c.engineSound_Id = 1;
            c.brakingSound_Id = 2;
            setup?.Invoke(c);
        });
    }

    [Fact]
    public void CarVersion5_throttle_gains_speed_to_max_steering_turns_and_back_throttle_brakes_then_reverses()
    {
        var car = Car<CarVersion5>();
        var rb = car.GetComponent<Rigidbody2D>();
        // Full forward throttle at 0.02 s per frame: 10 frames (0.2 s) should reach 3, and 20 more
        // frames should reach maxSpeed exactly.
        Input.SetAxis("Vertical", 1);
        Frames(10, 0.02f);
        Assert.Equal(3f, Forward(car), 2);
        Frames(20, 0.02f);
        Assert.Equal(car.maxSpeed, Forward(car), 3);
        Assert.True(Source(1).isPlaying);

        // With five frames of right steering, the test expects 340, which is 20 degrees clockwise.
        // Velocity should end aligned with the new heading, so the car does not keep sliding in
        // its old direction.
        Input.SetAxis("Horizontal", 1);
        Frames(5, 0.02f);
        Assert.Equal(340f, car.transform.localEulerAngles.z, 2);
        Assert.Equal(0f, Vector2.Angle(rb.velocity, car.transform.up), 1);

        Input.SetAxis("Horizontal", 0);
        // Back throttle while moving forward should first log StartBraking02 and play the brake
        // sound. After 60 more frames the car should settle at -maxReverseSpeed with the brake
        // sound stopped.
        Input.SetAxis("Vertical", -1);
        Frames(5, 0.02f);
        Assert.Contains("StartBraking02", Logs);
        Assert.Equal(4.5f, Forward(car), 2);
        Assert.True(Source(2).isPlaying);
        Frames(60, 0.02f);
        Assert.Equal(-car.maxReverseSpeed, Forward(car), 3);
        Assert.False(Source(2).isPlaying);
        NoErrors();
    }

    [Fact]
    public void CarVersion6_force_from_the_speed_curve_drives_to_max_and_angular_velocity_steers()
    {
        // With mass 50 and steering 90, full right input is expected to set angular velocity to
        // exactly -90, the negated steering value.
        var car = Car<CarVersion6>(c => { c.GetComponent<Rigidbody2D>().mass = 50; c.steering = 90; });
        Input.SetAxis("Vertical", 1);
        Seconds(1f);
        Assert.InRange(Forward(car), 1f, 5f);
        Seconds(2f);
        Assert.InRange(Forward(car), car.maxSpeed, car.maxSpeed + 0.5f);
        // At top speed the speed factor should sit between 1 and 1.1.
        Assert.InRange(car.GetSpeedFactor, 1f, 1.1f);

        Input.SetAxis("Horizontal", 1);
        Frames(3);
        Assert.Equal(-90f, car.GetComponent<Rigidbody2D>().angularVelocity, 0);

        // Straight again, coasting and then back throttle each slow the car.
        Input.SetAxis("Horizontal", 0);
        Input.SetAxis("Vertical", 0);
        // One frame passes first so the released input takes effect before the reference speed is
        // sampled.
        Frames(1);
        float fwd = Forward(car);
        Frames(10);
        Assert.True(Forward(car) < fwd);
        fwd = Forward(car);
        Input.SetAxis("Vertical", -1);
        Frames(10);
        Assert.True(Forward(car) < fwd);
        NoErrors();
    }

    [Fact]
    public void CarVersion7_engine_force_ramps_over_timeToMax_up_to_max_speed_and_back_throttle_brakes()
    {
        // The force ramps to 10 over 1 s. Half a second of throttle should give a forward speed of
        // 1 to 1.6, and 2 s should give maxSpeed, which then holds steady.
        var car = Car<CarVersion7>(c => { c.maxForce = 10; c.timeToMax = 1; });
        Input.SetAxis("Vertical", 1);
        Seconds(0.5f);
        Assert.InRange(Forward(car), 1f, 1.6f);
        Seconds(1.5f);
        Assert.InRange(Forward(car), car.maxSpeed, car.maxSpeed + 0.25f);
        float top = Forward(car);
        Seconds(0.5f);
        Assert.Equal(top, Forward(car), 3);

        Input.SetAxis("Vertical", -1);
        Frames(3);
        Assert.Contains("StartBraking02", Logs);
        Assert.True(Source(2).isPlaying);

        // From rest with no ramp time, the force is full at once.
        car.timeToMax = 0;
        car.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        Input.SetAxis("Vertical", 1);
        Frames(3);
        Assert.False(float.IsNaN(Forward(car)));
        NoErrors();
    }

    [Fact]
    public void CarMovement_sets_velocity_to_max_turns_body_and_wheels_and_lights_up()
    {
        Sounds();
        var car = Build<CarMovement>("Car", c =>
        {
            c.gameObject.AddComponent<Rigidbody2D>();
            c.l_wheel = Child(c.gameObject, "LW"); c.r_wheel = Child(c.gameObject, "RW");
            c.l_fwdLight = Child(c.gameObject, "LF"); c.r_fwdLight = Child(c.gameObject, "RF");
            c.l_brakingLight = Child(c.gameObject, "LB"); c.r_brakingLight = Child(c.gameObject, "RB");
            c.engineSound_Id = 1; c.brakingSound_Id = 2; c.selfRun = true;
        });
        // Throttle and right steering are held together from rest for 50 frames.
        Input.SetAxis("Vertical", 1);
        Input.SetAxis("Horizontal", 1);
        Frames(50, 0.02f);
        Assert.Contains("StartCar", Logs);
        Assert.Equal(car.maxSpeed, Forward(car), 3);
        Assert.Equal(360f - 49 * car.steering, car.transform.localEulerAngles.z, 1); // not turned at rest
        // The left wheel is expected at 315, meaning 45 degrees to the right.
        Assert.Equal(315f, car.l_wheel.transform.localEulerAngles.z, 2);
        Assert.True(car.r_fwdLight.activeSelf);
        Assert.True(Source(1).isPlaying);

        Input.SetAxis("Horizontal", 0);
        Input.SetAxis("Vertical", 0);
        // Two coasting frames of 0.02 s should take exactly 0.2 off maxSpeed, which is 0.1 per
        // frame.
        Frames(2, 0.02f);
        Assert.Equal(car.maxSpeed - 0.2f, Forward(car), 3);

        Input.SetAxis("Vertical", -1);
        Frames(2, 0.02f);
        Assert.Contains("StartBraking02", Logs);
        Assert.True(car.l_brakingLight.activeSelf);
        // When steering is released the wheels return straight, while back throttle lights the
        // brake lights.
        Assert.Equal(0f, car.l_wheel.transform.localEulerAngles.z);

        // After StopCar the engine sound stays off and the speed no longer changes over later
        // frames.
        car.StopCar();
        Assert.False(Source(1).isPlaying);
        float stopped = Forward(car);
        Frames(2, 0.02f);
        Assert.False(Source(1).isPlaying);
        Assert.Equal(stopped, Forward(car));
        NoErrors();
    }

    [Fact]
    public void BasePhysCar2D_drives_the_heros_car_as_its_IMotor()
    {
        Sounds();
        var hero = Build<CarVersion5>("Hero", c => { c.gameObject.AddComponent<Rigidbody2D>(); c.engineSound_Id = 1; }).gameObject;
        // The car is driven only through its IMotor interface, as a hero's controller would drive
        // it.
        IMotor motor = hero.GetComponent<IMotor>();
        Frames(1);
        motor.StartMotor();
        Assert.Contains("StartCar", Logs);

        Input.SetAxis("Vertical", 1);
        // RunMotor is called once per frame for 30 frames, matching how a controller would poll
        // it.
        for (int i = 0; i < 30; i++) { motor.RunMotor(0, 0); Frames(1, 0.02f); }
        // The mouse is placed one world unit to the right of the car. RunMotor is then expected to
        // return an angle of 90.
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(hero.transform.position + Vector3.right));
        float angle = motor.RunMotor(0, 0);
        Assert.Equal(6f, motor.CurrentSpeed, 3);
        Assert.Equal(1f, motor.GetSpeedFactor, 3);
        Assert.True(motor.IsTrotle);
        Assert.Equal(90f, angle, 1);
        Assert.True(Source(motor.EngineSoundId).isPlaying);

        motor.StopMotor();
        Assert.Contains("StopCar", Logs);
        Assert.False(Source(1).isPlaying);
        NoErrors();
    }

    [Fact]
    public void CarController_starts_at_the_spawn_point_and_moves_with_WASD()
    {
        // The settings' spawn position should become the car's position after its first frame.
        Singleton<GameSettings>.Instance.GlobalMapSpawnPosition = new Vector3(5, 5, 0);
        var car = Build<CarController>("MapCar", c => { c.gameObject.AddComponent<Rigidbody2D>(); c.speed = 2; });
        Frames(1);
        Assert.Equal(new Vector3(5, 5, 0), car.transform.position);

        // With D, W and S held, the expected velocity is (1, 1) normalised times speed 2, about
        // (1.414, 1.414), and the heading is 135 degrees.
        Input.SetKey(KeyCode.D, true);
        Input.SetKey(KeyCode.W, true);
        Input.SetKey(KeyCode.S, true);
        Frames(2, 0.02f);
        Assert.Equal(new Vector2(1, 1).normalized * 2, car.GetComponent<Rigidbody2D>().velocity);
        Assert.Equal(135f, car.transform.eulerAngles.z, 2);

        Input.SetKey(KeyCode.D, false); Input.SetKey(KeyCode.W, false); Input.SetKey(KeyCode.S, false);
        Vector3 at = car.transform.position;
        Frames(5, 0.02f);
        // After the keys are released the car should keep moving right by more than 0.1 over 0.1
        // s.
        Assert.True(car.transform.position.x > at.x + 0.1f);
        NoErrors();
    }

    [Fact]
    public void EmptyCar_takes_its_level_profile_once_the_stage_allows_it()
    {
        var plan = ScriptableObject.CreateInstance<EmptyCarPlan>();
        var look = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        plan.profile = new[] { new EmptyCarProfile { levelAppearence = 2, hp = 40, state60 = look } };
        // The GameManager holding the plan; its Awake (which sets instance) is not what this job needs.
        var gmHolder = new GameObject("GameManager");
        gmHolder.SetActive(false);
        // Because the holder is inactive, Awake does not run, so instance is assigned by hand.
        GameManager.instance = gmHolder.AddComponent<GameManager>();
        GameManager.instance.emptyCarPlan = plan;
        // At stage 0, level 2 is not yet allowed. The car should stay a trigger even after 5.5 s,
        // and IsCheckLevel(2) should be false.
        StageManager.SetCurrentStageId(0);

        var car = Build<EmptyCar>("EmptyCar", c => { c.gameObject.AddComponent<BoxCollider2D>(); c.gameObject.AddComponent<SpriteRenderer>(); c.levelAppearence = 2; });
        Assert.True(car.GetComponent<Collider2D>().isTrigger);
        Seconds(5.5f);
        Assert.True(car.GetComponent<Collider2D>().isTrigger);
        Assert.False(EmptyCar.IsCheckLevel(2));

        // Once the stage id moves to 1, within 5 s the car should take the profile's hp 40 and
        // sprite and become a solid collider.
        StageManager.SetCurrentStageId(1);
        Seconds(5f);
        Assert.Equal(40f, car.hp);
        Assert.Same(look, car.GetComponent<SpriteRenderer>().sprite);
        Assert.False(car.GetComponent<Collider2D>().isTrigger);
        // The stage id is put back to 0 so this value does not carry into later tests.
        StageManager.SetCurrentStageId(0);
        NoErrors();
    }

    [Fact]
    public void TestWeel01_throttle_pushes_forward_steering_spins_and_coasting_feeds_speed_back()
    {
        var rb = Make("Wheel", default, typeof(Rigidbody2D), typeof(TestWeel01)).GetComponent<Rigidbody2D>();
        Input.SetAxis("Vertical", 1);
        Seconds(1f);
        // One second of throttle should give a forward speed between 0.85 and 0.95.
        Assert.InRange(Forward(rb), 0.85f, 0.95f);

        Input.SetAxis("Vertical", 0);
        Input.SetAxis("Horizontal", 1);
        float before = Forward(rb);
        Seconds(0.5f);
        // Right steering without throttle should spin the body at -45 degrees per second. The
        // forward speed is expected to rise while the wheel coasts and turns.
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
        // One "HingeJoint2D refresh" log is expected per tire, which makes four for this car.
        Assert.Equal(4, Logs.Count(l => l == "HingeJoint2D refresh"));

        Input.SetAxis("Vertical", 1);
        Seconds(1f);
        Assert.Equal(1f, car.AccelInput);
        foreach (var t in new[] { car.fwdLTire, car.fwdRTire, car.LTire, car.RTire })
            Assert.InRange(Forward(t), 20f, 30f);

        Input.SetAxis("Horizontal", 1);
        Seconds(0.5f);
        // The steering angle is the body's rotation minus the front tire's rotation. It should
        // reach maxWheelAngle, with a tolerance of 1 below and 5 above, while the rear tires stay
        // aligned with the body.
        float wheels = car.GetComponent<Rigidbody2D>().rotation - car.fwdLTire.GetComponent<Rigidbody2D>().rotation;
        Assert.InRange(wheels, car.maxWheelAngle - 1, car.maxWheelAngle + 5);
        Assert.Equal(0f, car.GetComponent<Rigidbody2D>().rotation - car.LTire.GetComponent<Rigidbody2D>().rotation, 3);

        Input.SetAxis("Horizontal", 0);
        Frames(3);
        // Three frames after steering is released, the front tire should be back in line with the
        // body.
        Assert.Equal(car.GetComponent<Rigidbody2D>().rotation, car.fwdLTire.GetComponent<Rigidbody2D>().rotation, 3);

        // No joints carry the body here: give it top speed, and the tires get no more drive.
        car.GetComponent<Rigidbody2D>().velocity = Vector2.up * car.maxSpeed;
        Frames(2);
        // The reference is taken two frames after the car is set to top speed, so the speed factor
        // has updated. Ten more frames should leave the tire's speed unchanged.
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
        // Ramping at 5 per second, 0.5 s gives 2.5, which lies inside the expected range of 2 to
        // 3.
        Assert.InRange(car.engine.force.CurValue, 2f, 3f);
        Assert.True(Forward(car) > 0.3f);

        Seconds(1.5f);
        // By 2 s total the car is past maxSpeed 3. StopEnd01 should be logged and the force should
        // freeze between 5 and 6, staying the same for another 0.5 s.
        Assert.Contains("StopEnd01", Logs);
        float held = car.engine.force.CurValue;
        Assert.InRange(held, 5f, 6f);
        Assert.True(Forward(car) > car.engine.maxSpeed);
        Seconds(0.5f);
        Assert.Equal(held, car.engine.force.CurValue);

        // Releasing the throttle should drop the force to 0 within 0.5 s, since falling at 20 per
        // second covers more than the roughly 5.5 held.
        Input.SetAxis("Vertical", 0);
        Seconds(0.5f);
        Assert.Contains("StopTrottle", Logs);
        Assert.Equal(0f, car.engine.force.CurValue);

        // Still past max speed, a new press holds the new ramp where it starts.
        Input.SetAxis("Vertical", 1);
        Seconds(0.5f);
        Assert.Equal(0f, car.engine.force.CurValue);

        // Released, then back throttle held from forward speed brakes, then reverses.
        Input.SetAxis("Vertical", 0);
        Seconds(0.5f);
        // Three seconds of back throttle should build a force above 5 and carry the car past
        // -maxReverseSpeed, which is -2.
        Input.SetAxis("Vertical", -1);
        Seconds(3f);
        Assert.True(car.engine.force.CurValue > 5f);
        Assert.True(Forward(car) < -car.engine.maxReverseSpeed);
        NoErrors();
    }

    [Fact]
    public void SteeringGear5_turns_the_body_and_wheels_within_the_limit_and_straightens_on_release()
    {
        var car = MakeCar2DV5();
        var body = car.GetComponent<Rigidbody2D>();
        var wheel = car.steeringGear.l_fwdWheel.transform;
        // The body is given a forward speed of 2 so steering has an effect. Full right input
        // should give -90 degrees per second, the turn speed.
        body.velocity = Vector2.up * 2;
        Input.SetAxis("Horizontal", 1);
        Frames(3);
        Assert.Equal(-90f, body.angularVelocity, 0);
        Seconds(0.8f);
        // Three frames plus 0.8 s at 90 degrees per second is more than the cap of 30, so the
        // wheel should rest at 330 (-30). The right wheel should match the left exactly.
        Assert.Equal(330f, wheel.localEulerAngles.z, 2);
        Assert.Equal(wheel.localEulerAngles, car.steeringGear.r_fwdWheel.transform.localEulerAngles);

        Input.SetAxis("Horizontal", 0);
        Frames(3);
        // On release, both the body's spin and the wheel angle should return to exactly 0 within
        // three frames.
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
        // At speed 0.5 the expected rate is half of 90, which is -45. At speed 0.1 the rate should
        // be exactly 0.
        body.velocity = Vector2.up * 0.5f;
        Frames(2);
        Assert.Equal(-45f, body.angularVelocity, 0);

        body.velocity = Vector2.up * 0.1f;
        Frames(2);
        Assert.Equal(0f, body.angularVelocity);
    }
}
