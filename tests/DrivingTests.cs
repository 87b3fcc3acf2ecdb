/*
 * Builds a rocket car the way its scene holds it, then checks it through input axes and direct
 * calls to Racecar. The first test drives it on the floor, fires the booster, resets it and
 * watches the follow camera close in. The second test checks the airborne rules, how a boost
 * treats the booster's Energy, and the velocity kept while the body is kinematic.
 */
using System.Collections.Generic;
using StandIns;
using UnityEngine;
using Xunit;

/// <summary>J05: the player's rocket car driven by Rewired player 0, boosted, reset and followed.</summary>
public class DrivingTests {
	/// <summary>
	/// Handles to the built parts, so tests can read wheel torque, steering, booster state and
	/// camera position.
	/// </summary>
	class Car { public Racecar Racecar; public RocketCar Rocket; public RocketThruster Booster; public WheelCollider Left, Right; public Transform LeftVisual; public CarCamera Cam; }

	// The car as its scene holds it: body with Racecar and RocketCar, two wheels on one axle, a
	// booster under the body pointing back, a LanderThruster; the follow camera behind it; a floor.
	static Car Build(float height = 1f) {
		// Each build starts a fresh world, so the second Build call in GroundAndKinematicRules
		// replaces the airborne car.
		Host.Reset();
		// The floor is a 200 by 200 box one unit high; centred at y -0.5, its top is at y 0.
		new GameObject("Floor").AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
		GameObject.Find("Floor").transform.position = new Vector3(0, -0.5f, 0);
		var car = new Car();
		var body = new GameObject("Car");
		body.transform.position = new Vector3(0, height, 0);
		body.AddComponent<Rigidbody>().mass = 100f;
		car.Racecar = body.AddComponent<Racecar>();
		car.Rocket = body.AddComponent<RocketCar>();
		car.Rocket.maxMotorTorque = 500f;
		car.Rocket.maxSteeringAngle = 30f;
		car.Rocket.Thruster = body.AddComponent<LanderThruster>();
		// Each wheel sits 0.4 below the body at the given x, with a Visual child that
		// WheelPosition turns, plus a trail and an audio source.
		WheelCollider Wheel(float x, out Transform visual) {
			var w = new GameObject("Wheel");
			w.transform.SetParent(body.transform);
			w.transform.localPosition = new Vector3(x, -0.4f, 0);
			visual = new GameObject("Visual").transform;
			visual.SetParent(w.transform);
			new GameObject("Trail").AddComponent<TrailRenderer>().transform.SetParent(w.transform);
			w.AddComponent<AudioSource>();
			var wc = w.AddComponent<WheelCollider>();
			w.AddComponent<WheelPosition>().rotateThis = visual;
			return wc;
		}
		car.Left = Wheel(-1f, out car.LeftVisual);
		car.Right = Wheel(1f, out _);
		// One axle with motor and steering both on, so both wheels get the same torque and steer
		// angle.
		car.Rocket.axleInfos = new List<AxleInfo> { new AxleInfo { leftWheel = car.Left, rightWheel = car.Right, motor = true, steering = true } };
		var nozzle = new GameObject("Booster");
		nozzle.transform.SetParent(body.transform);
		// Turned 180 degrees about Y, so the booster faces the back of the car.
		nozzle.transform.localRotation = Quaternion.Euler(0, 180, 0);
		car.Booster = nozzle.AddComponent<RocketThruster>();
		car.Booster.rocketOn = nozzle.AddComponent<AudioSource>();
		car.Booster.ThrustPart = nozzle.AddComponent<ParticleSystem>();
		var rig = new GameObject("CameraRig");
		rig.transform.position = new Vector3(0, 3, -10);
		car.Cam = rig.AddComponent<CarCamera>();
		car.Cam.Target = body.transform;
		var cam = new GameObject("Camera") { tag = "MainCamera" };
		cam.AddComponent<Camera>();
		cam.transform.SetParent(rig.transform);
		// Runs one frame before the car is returned, so a test starts from a world that has
		// already stepped once.
		Host.Frame();
		return car;
	}

	[Fact]
	public void AxesDriveBoostFiresResetPutsBackCameraFollows() {
		Car car = Build();
		Rigidbody rb = car.Racecar.Rb;
		Vector3 camStart = car.Cam.transform.position;

		Host.SetAxis("Vertical", 1f);
		Host.SetAxis("Horizontal", 0.5f);
		Host.Run(1f);
		// Worked values: Vertical 1 times maxMotorTorque 500 gives 500; Horizontal 0.5 times
		// maxSteeringAngle 30 gives 15.
		Assert.Equal(500f, car.Left.motorTorque);
		Assert.Equal(15f, car.Right.steerAngle);
		Assert.Equal(1f, car.Rocket.Thruster.Throttle);
		Assert.True(car.Racecar.Grounded);
		Assert.True(rb.transform.position.z > 0.5f);
		Assert.True(car.LeftVisual.position.y < car.Left.transform.position.y); // posed on the floor
		Assert.True(Vector3.Distance(car.Cam.transform.position, rb.transform.position) < Vector3.Distance(camStart, rb.transform.position));

		// The axes are zeroed and a frame is run first, so any later speed gain is measured from a
		// baseline taken without motor input.
		Host.SetAxis("Vertical", 0f);
		Host.SetAxis("Horizontal", 0f);
		Host.Frame();
		float speed = rb.velocity.magnitude;
		car.Racecar.StartBoost();
		Host.Run(0.5f);
		Assert.True(car.Booster.on);
		Assert.True(car.Booster.thrust > 0f);
		Assert.True(car.Booster.rocketOn.isPlaying);
		Assert.True(rb.velocity.magnitude > speed + 1f);
		// By now 1.1 s have passed since the boost started, and the booster is expected to be off.
		Host.Run(0.6f);
		Assert.False(car.Booster.on);

		rb.isKinematic = true;
		car.Racecar.ResetCar();
		Assert.Equal(new Vector3(0, 1, 0), rb.transform.position);
		Assert.Equal(Quaternion.identity, rb.transform.rotation);
		Assert.Equal(Vector3.zero, rb.velocity);
		// With no RespawnPos set, the reset goes to (0, 1, 0), the build height; after this line
		// it goes to the set point.
		car.Racecar.RespawnPos = new Vector3(5, 1, 40);
		car.Racecar.ResetCar();
		Assert.Equal(car.Racecar.RespawnPos, rb.transform.position);
	}

	[Fact]
	public void GroundAndKinematicRules() {
		// Airborne, only the LanderThruster pushes on the vertical axis; a boost keeps the drained
		// Energy, on the ground it refills it.
		Car car = Build(height: 50f);
		Assert.False(car.Racecar.Grounded);
		Host.SetAxis("Vertical", -1f);
		Host.Frame();
		Host.SetAxis("Vertical", 0f);
		Assert.True(car.Racecar.Rb.velocity.z < 0f);
		car.Booster.Energy = 0.5f;
		car.Racecar.StartBoost();
		Host.Frame();
		Assert.True(car.Booster.Energy < 0.5f);
		// Rebuilt on the ground: here a boost refills Energy to 1 at once, with no frame run.
		car = Build();
		car.Booster.Energy = 0.5f;
		car.Racecar.StartBoost();
		Assert.Equal(1f, car.Booster.Energy);

		// A frozen body keeps the velocity it had, and a reset clears it.
		car.Racecar.Rb.velocity = new Vector3(0, 0, 7);
		Host.Frame();
		car.Racecar.Rb.isKinematic = true;
		// After five kinematic frames, VeloMemory still holds the z speed of 7 set before the
		// freeze.
		Host.Frames(5);
		Assert.Equal(7f, car.Racecar.VeloMemory.z, 0);
		car.Racecar.ResetCar();
		Assert.Equal(Vector3.zero, car.Racecar.VeloMemory);
	}
}
