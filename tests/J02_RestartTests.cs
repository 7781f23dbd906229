/*
 * Checks the restart path after the aircraft is destroyed in a loaded level: fade to black, a
 * reload that sets restartMode, and a fade back in. Loaded reuses J01's menu, loads the level
 * straight away and runs one second. Levels counts LevelAccumulator objects to show that a reload
 * leaves exactly one.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class J02_RestartTests : WorldTest
{
	static LevelLoader Loaded()
	{
		LevelLoader l = J01_MenuLaunchTests.Menu();
		Host.Frame();
		l.SetMainMenu(true);
		l.LoadLevel();
		Host.Run(1);
		return l;
	}

	static int Levels() { return Host.FindAll<Transform>().Count(t => t.name == "LevelAccumulator"); }

	[Fact]
	public void J02_DeathFadesToBlackAndReloadsTheLevel()
	{
		LevelLoader l = Loaded();
		J01_MenuLaunchTests.Blackout b = Host.FindAll<J01_MenuLaunchTests.Blackout>()[0];
		// Run twice in a row: 2.1 s after the death the loading sprite shows and the volume is
		// falling, by 3 s the screen is black and silent, by 3.2 s one fresh level with a new
		// Aircraft exists, and one second later everything is faded back.
		for (int death = 0; death < 2; death++) {
			GameObject old = GameObject.Find("Aircraft");
			Object.Destroy(old);
			Host.Run(2.1f);
			Assert.True(l.loading_GO.activeSelf);
			Assert.True(AudioListener.volume < 1);
			Host.Run(0.9f);
			Assert.Equal(1, b.amount, 3);
			Assert.Equal(0, AudioListener.volume, 3);
			Host.Run(0.2f);
			Assert.Equal(1, Levels());
			Assert.True(l.restartMode);
			GameObject aircraft = GameObject.Find("Aircraft");
			Assert.True(aircraft != null && aircraft != old);
			Host.Run(1);
			Assert.Equal(0, b.amount, 3);
			Assert.Equal(1, AudioListener.volume, 3);
			Assert.False(l.loading_GO.activeSelf);
		}
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void J02_NoReplayLeavesTheLevelAsItIs()
	{
		LevelLoader l = Loaded();
		l.playerDestruction_replayLevel = false;
		Object.Destroy(GameObject.Find("Aircraft"));
		Host.Run(5);
		Assert.False(l.restartMode);
		Assert.False(l.loading_GO.activeSelf);
		Assert.Equal(1, Levels());
		Assert.Null(GameObject.Find("Aircraft"));
	}

	[Fact]
	public void J02_DeathDuringFadeInStopsTheFadeIn()
	{
		LevelLoader l = J01_MenuLaunchTests.Menu();
		J01_MenuLaunchTests.Blackout b = Host.FindAll<J01_MenuLaunchTests.Blackout>()[0];
		b.amount = 1;
		// The fade-in is stretched to 3 s and the reset delay cut to 0.5 s, so the aircraft dies
		// while the screen is still dark; at 1.5 s the amount is expected to be back at 1.
		l.fadeFromBlack_variableTween.duration = 3;
		l.playerDestruction_resetDelay = 0.5f;
		l.SetMainMenu(true);
		l.LoadLevel();
		Host.Run(0.2f);
		Object.Destroy(GameObject.Find("Aircraft"));
		Host.Run(1.3f);
		Assert.Equal(1, b.amount, 3);
	}
}
