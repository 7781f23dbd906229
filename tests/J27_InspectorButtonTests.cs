/*
 * Checks that the inspector button on the score emitter runs its adjust method when pressed. That
 * method sets the x3 portion to what remains after x1 and x2, leaving the other two portions
 * unchanged.
 */
using UnityEditor;
using UnityEngine;
using Xunit;

public class J27_InspectorButtonTests : WorldTest
{
	[Fact]
	public void J27_InspectorButtonCallsItsMethodSoPortionsAddUpToOne()
	{
		ScorePointsEmitter emitter = null;
		Host.Build(() => {
			emitter = new GameObject("Emitter").AddComponent<ScorePointsEmitter>();
			emitter.multiplier_x1_portion = 0.2f;
			emitter.multiplier_x2_portion = 0.3f;
		});
		// Drawing without pressing a button is expected to leave x3 at 0.33.
		Inspector.Draw(emitter);
		Assert.Equal(0.33f, emitter.multiplier_x3_portion);
		Inspector.Draw(emitter, "Adjust_x3_portion");
		// 1 − 0.2 − 0.3 gives 0.5.
		Assert.Equal(0.5f, emitter.multiplier_x3_portion, 5);
		Assert.Equal(0.3f, emitter.multiplier_x2_portion);
		Assert.Equal(1f, emitter.multiplier_x1_portion + emitter.multiplier_x2_portion + emitter.multiplier_x3_portion, 5);
	}
}
