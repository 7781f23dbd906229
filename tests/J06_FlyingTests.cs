/*
 * Checks how far the aircraft moves per second from the movement axes: about 5 units at full
 * deflection, no more on a diagonal, about half while shooting, and proportionally less for
 * partial axes.
 */
using UnityEngine;
using Xunit;

public class J06_FlyingTests : WorldTest
{
	static MovementModule Aircraft()
	{
		MovementModule m = null;
		Host.Build(() => {
			GameObject a = new GameObject("Aircraft");
			a.AddComponent<Rigidbody2D>();
			m = a.AddComponent<MovementModule>();
		});
		Host.Run(0.5f);
		return m;
	}

	// Distance covered in one second with the axes held.
	static float Fly(MovementModule m, float h, float v)
	{
		Host.SetAxis("Horizontal", h);
		Host.SetAxis("Vertical", v);
		Host.Frame();
		Vector3 from = m.transform.position;
		Host.Run(1);
		return (m.transform.position - from).magnitude;
	}

	[Fact]
	public void J06_Flying_OffShootingSpeedSlowerWhileShootingNeverFasterDiagonally()
	{
		MovementModule m = Aircraft();
		Assert.InRange(Fly(m, 1, 0), 4.8f, 5.2f);
		Assert.InRange(Fly(m, -1, 1), 4.8f, 5.2f);
		// The diagonal second adds about 5/√2 ≈ 3.54 to y, which the earlier x-only flight left at
		// zero.
		Assert.InRange(m.transform.position.y, 3.4f, 3.7f);
		m.SwitchToShootingON();
		Assert.InRange(Fly(m, 0, -1), 2.3f, 2.7f);
		m.SwitchToShootingOFF();
		Assert.InRange(Fly(m, 0, 1), 4.8f, 5.2f);
	}

	[Fact]
	public void PartialAxesAreNotStretchedToFullSpeed()
	{
		MovementModule m = Aircraft();
		Assert.InRange(Fly(m, 0.5f, 0), 2.3f, 2.7f);
		// (0.3, 0.4) has length 0.5, so it expects the same 2.5 as the 0.5 axis.
		Assert.InRange(Fly(m, 0.3f, 0.4f), 2.3f, 2.7f);
		Assert.Equal(0, Fly(m, 0, 0));
	}
}
