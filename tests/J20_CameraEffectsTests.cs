using UnityEngine;
using Xunit;

public class J20_CameraEffectsTests : WorldTest
{
	[Fact]
	public void J20_ShakerJigglesWithinItsIntensityAndComesHome()
	{
		Shaker shaker = null;
		Host.Build(() => {
			shaker = new GameObject("CamerasShaker").AddComponent<Shaker>();
			shaker.transform.localPosition = new Vector3(1, 2, -10);
			shaker.intensity = 0.5f;
			shaker.shakeTime = 0.5f;
		});
		Host.Frame();
		shaker.ShakeOrder();
		bool moved = false;
		for (int i = 0; i < 20; i++) {
			Host.Frame();
			Vector3 offset = shaker.transform.localPosition - new Vector3(1, 2, -10);
			Assert.True(offset.magnitude <= 0.5f + 1e-4f);
			moved |= offset.magnitude > 0;
		}
		Assert.True(moved);
		Host.Run(0.5f);
		Assert.Equal(new Vector3(1, 2, -10), shaker.transform.localPosition);
	}
}
