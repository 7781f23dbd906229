/*
 * Tests transform helper components: pixel snapping, scaling by camera distance, turning toward
 * targets or along velocity, placement around a target, reparenting, ranged movement, sticking to
 * a target, and Propel turning bodies. Each test builds objects in Host.Build, advances with
 * Host.Frame, Host.Run or Host.EditModeStep, and checks transforms looked up by name through Get.
 * The scale results depend on the z of the Main Camera object that Camera creates.
 */
using UnityEngine;
using Xunit;

public class J23_TransformHelperTests : WorldTest
{
	static T Add<T>(string name, float x, float y, float z = 0) where T : Component
	{
		T c = new GameObject(name).AddComponent<T>();
		c.transform.position = new Vector3(x, y, z);
		return c;
	}

	/// <summary>
	/// Vector3 == in Unity is approximate, so differences below about 1e-5 count as equal; the
	/// actual value is printed on failure.
	/// </summary>
	static void Near(Vector3 e, Vector3 a) { Assert.True(e == a, a.ToString()); }

	static Transform Get(string name) { return GameObject.Find(name).transform; }

	static void Camera(float z) { Add<Camera>("Main Camera", 0, 0, z).tag = "MainCamera"; }

	[Fact]
	public void J23_HelpersPlaceTurnAndScaleTheirObjects()
	{
		Host.Build(() => {
			Camera(-10);
			new GameObject("Target").transform.position = new Vector3(0, 5, 0);
			Transform parent = new GameObject("Parent").transform;
			parent.position = new Vector3(1, 1, 0);
			parent.localScale = new Vector3(2, 2, 1);
			// Snap starts at (1.23, -0.26, 0.02) and is expected at (1.25, -0.25, 0): x and y go
			// to the nearest 0.25, and z goes to 0.
			Add<PixelSnap>("Snap", 1.23f, -0.26f, 0.02f);
			// Scale is the object's distance from the camera divided by the camera's distance to z
			// = 0. With the camera at z = -10, Far at z = 10 is 20 away, giving 20/10 = 2; moved
			// to z = 20 it is 30 away, giving 3.
			Add<MaintainPixelPerfectScale>("Far", 0, 0, 10).gameObject.AddComponent<TransformExtensions>();
			// The target straight above at (0, 5) should turn the arrow to 90° about z.
			Add<RotateTowards>("Arrow", 0, 0).heading = RotateTowards.Heading.Target;
			Get("Arrow").GetComponent<RotateTowards>().targetName = "Target";
			PositionAroundPlayfield placed = Add<PositionAroundPlayfield>("Placed", 0, 0);
			placed.targetName = "Target";
			placed.angleOffset_min = placed.angleOffset_max = 90;
			placed.radius = 2;
			// Child at (3, 3) under Parent at (1, 1) with scale 2 keeps its world spot: (3 − 1) /
			// 2 = 1 gives a local position of (1, 1, 0).
			Add<BecomeChild>("Child", 3, 3).requestedParent = parent;
			RangedMovement ranged = Add<RangedMovement>("Ranged", 0, 0);
			ranged.transform.parent = parent;
			ranged.targetName = "Target";
			// The target at (0, 5) is 5 away, inside the radius of 5, so Ranged is expected
			// exactly on it.
			ranged.movementRadius = 5;
			Add<RotateBasedOnParentScale>("Flipped", 0, 0).transform.parent = parent;
		});
		Host.Frame();
		Near(new Vector3(1.25f, -0.25f, 0), Get("Snap").position);
		Near(new Vector3(2, 2, 2), Get("Far").localScale);
		Assert.Equal(90, Get("Arrow").eulerAngles.z, 0.01);
		Near(new Vector3(2, 0, 0), Get("Placed").position);
		Assert.Same(Get("Parent"), Get("Child").parent);
		Near(new Vector3(1, 1, 0), Get("Child").localPosition);
		Near(new Vector3(0, 5, 0), Get("Ranged").position);
		Get("Far").GetComponent<TransformExtensions>().SetLocalPosition_z(20);
		// Flipping the parent's y scale to -2 is expected to turn Flipped to 90° local z; setting
		// it back to 2 returns it to 0.
		Get("Parent").localScale = new Vector3(2, -2, 1);
		Host.Run(0.05f);
		Near(new Vector3(3, 3, 3), Get("Far").localScale);
		Assert.Equal(90, Get("Flipped").localEulerAngles.z, 0.01);
		Get("Parent").localScale = new Vector3(2, 2, 1);
		Host.Frame();
		Assert.Equal(0, Get("Flipped").localEulerAngles.z, 0.01);
		Assert.Empty(Host.errors);
	}

	// A body turns at its angular speed to its velocity; without one, or not using it, the measured velocity and offset set the angle, kept on stopping.
	[Fact]
	public void RotateTowardsBodyAndMeasuredVelocity()
	{
		Host.Build(() => {
			RotateTowards body = Add<RotateTowards>("Body", 0, 0);
			// Body faces 0° and its velocity points up at 90°; turning at 90° per second, it is
			// expected to be about halfway, near 45°, by the check, within 2°.
			body.gameObject.AddComponent<Rigidbody2D>().velocity = new Vector2(0, 1);
			body.angularSpeed = 90;
			RotateTowards free = Add<RotateTowards>("Free", 0, 0);
			free.gameObject.AddComponent<VelocityCalculator>();
			free.angleOffset = 10;
			RotateTowards own = Add<RotateTowards>("Own", 0, 0);
			own.gameObject.AddComponent<Rigidbody2D>().velocity = new Vector2(-1, 0);
			own.gameObject.AddComponent<VelocityCalculator>();
			// The body still moves Own to the left, so its measured velocity is also expected to
			// give 180°.
			own.useSelfRigidbodyIfAvailable = false;
		});
		for (int i = 0; i < 6; i++) {
			// Moving Free 0.1 to the left each frame makes its measured velocity point along -x:
			// 180° plus the 10° offset gives 190°, and the angle is kept once it stops.
			Get("Free").position += new Vector3(-0.1f, 0, 0);
			Host.Frame();
		}
		Host.Run(0.4f);
		Assert.Equal(45, Get("Body").eulerAngles.z, 2.0);
		Assert.Equal(190, Get("Free").eulerAngles.z, 0.01);
		Assert.Equal(180, Get("Own").eulerAngles.z, 0.01);
	}

	// StickToTarget moves to the target first, turns around it with it, and follows only the chosen axes, also after a switch of target.
	[Fact]
	public void StickToTargetFirstMoveRotationAndAxes()
	{
		Host.Build(() => {
			new GameObject("Target").transform.position = new Vector3(2, 0, 0);
			StickToTarget s = Add<StickToTarget>("Follower", 0, 3);
			s.targetName = "Target";
			// Starting at (0, 3) with y off, the first move to the target at (2, 0) shifts only x,
			// giving (2, 3).
			s.moveToTargetFirst = s.rotation = true;
			s.y = false;
		});
		Host.Frame();
		Near(new Vector3(2, 3, 0), Get("Follower").position);
		// Turning the target 90° swings the (0, 3) offset to (-3, 0), so the follower goes to (2 −
		// 3, 0) = (-1, 0) and takes the 90° itself.
		Get("Target").eulerAngles = new Vector3(0, 0, 90);
		Host.Frame();
		Near(new Vector3(-1, 0, 0), Get("Follower").position);
		Assert.Equal(90, Get("Follower").eulerAngles.z, 0.01);
		// The target steps by (1, 1); only the x step is followed, so (-1, 0) becomes (0, 0).
		Get("Target").position = new Vector3(3, 1, 0);
		Host.Frame();
		Near(new Vector3(0, 0, 0), Get("Follower").position);
		GameObject next = new GameObject("Next");
		next.transform.position = new Vector3(10, 4, 0);
		// Switching targets does not jump to Next; its later step of (1, 5) moves the follower in
		// x only, to (1, 0).
		Get("Follower").GetComponent<StickToTarget>().SetTarget(next);
		Host.Frame();
		Near(new Vector3(0, 0, 0), Get("Follower").position);
		next.transform.position = new Vector3(11, 9, 0);
		Host.Frame();
		Near(new Vector3(1, 0, 0), Get("Follower").position);
	}

	// Out of range RangedMovement sits on its circle toward the target; the edit-mode scaler runs in the editor's step only,
	// the play one in play only, following the camera, back to 1:1 at z = 0.
	[Fact]
	public void RangedMovementEdgeAndScalersByMode()
	{
		Host.Build(() => {
			Camera(-10);
			new GameObject("Target").transform.position = new Vector3(3, 4, 0);
			RangedMovement r = Add<RangedMovement>("Ranged", 0, 0);
			r.transform.parent = Get("Main Camera");
			r.targetName = "Target";
			// The target at (3, 4) is 5 away, beyond the radius of 2, so Ranged is expected at 2 ×
			// (0.6, 0.8) = (1.2, 1.6) in the direction of the target.
			r.movementRadius = 2;
			Add<MaintainPixelPerfectScale_EditMode>("Edit", 0, 0, 10);
			Add<MaintainPixelPerfectScale>("Play", 0, 0, 10);
			Add<MaintainPixelPerfectScale>("UI", 0, 0, 10).gameObject.AddComponent<RectTransform>();
		});
		// In the editor step the camera is at z = -10, so Edit at z = 10 gets 20/10 = 2, while
		// Play is left at 1.
		Host.EditModeStep();
		Near(new Vector3(2, 2, 2), Get("Edit").localScale);
		Near(Vector3.one, Get("Play").localScale);
		Get("Edit").position = new Vector3(0, 0, 30);
		Get("Play").position = new Vector3(0, 0, 20);
		// With the camera at z = -20, Play at z = 20 is 40 away, giving 40/20 = 2, and UI at z =
		// 10 gives 30/20 = 1.5; Edit keeps 2 because Frame is not the editor step.
		Get("Main Camera").position = new Vector3(0, 0, -20);
		Host.Frame();
		Near(new Vector3(2, 2, 2), Get("Edit").localScale);
		Near(new Vector3(2, 2, 2), Get("Play").localScale);
		Near(new Vector3(1.2f, 1.6f, 0), Get("Ranged").localPosition);
		Near(new Vector3(1.5f, 1.5f, 1.5f), Get("UI").localScale);
		// At z = 0 the ratio is 1 for all three: the frame resets Play and UI, and the editor step
		// resets Edit.
		Get("Edit").position = Get("Play").position = Get("UI").position = Vector3.zero;
		Host.Frame();
		Host.EditModeStep();
		Near(Vector3.one, Get("Edit").localScale);
		Near(Vector3.one, Get("Play").localScale);
		Near(Vector3.one, Get("UI").localScale);
	}

	// Propel turns a body on its layer mask along its velocity when they meet; other layers keep their angle.
	[Fact]
	public void PropelTurnsMaskedBodies()
	{
		Host.Build(() => {
			Add<Propel>("Pad", 0, 0).gameObject.AddComponent<BoxCollider2D>().size = new Vector2(4, 4);
			// Both balls start below the 4 × 4 pad, moving up at 10 units/s; only the layer 10
			// ball is expected to be turned to its 90° heading.
			for (int layer = 9; layer <= 10; layer++) {
				Rigidbody2D b = Add<Rigidbody2D>("Ball" + layer, 0, -3);
				b.gameObject.layer = layer;
				b.gameObject.AddComponent<CircleCollider2D>();
				b.velocity = new Vector2(0, 10);
			}
		});
		Host.Run(0.1f);
		Assert.Equal(90, Get("Ball10").eulerAngles.z, 0.01);
		Assert.Equal(0, Get("Ball9").eulerAngles.z, 0.01);
	}
}
