/*
 * Checks the frame-time label and the startup log. Console output is captured into a writer and
 * then restored, and the test asserts on the labels GUI drew and on how many times the startup
 * line appears.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class J26_DiagnosticsTests : WorldTest
{
	[Fact]
	public void J26_FpsLabelIsDrawnAndStartupTimeLoggedOnce()
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try {
			Host.Build(() => {
				new GameObject("FPS").AddComponent<FPSDisplay>();
				new GameObject("Counter").AddComponent<StartTimeCounter>();
			});
			Host.Frame();
			Assert.Equal(new[] { "1.7 ms (600 fps)" }, GUI.labels);
			Host.Run(3);
			// 1000 / 60 gives 16.67 ms, shown with one decimal.
			Assert.Equal(new[] { "16.7 ms (60 fps)" }, GUI.labels);
		} finally {
			// Restoring the console in finally keeps a failed assertion from leaving later output
			// captured.
			Console.SetOut(console);
		}
		Assert.Equal(1, log.ToString().Split('\n').Count(l => l.StartsWith("Startup Time : ")));
		Assert.Contains("Startup Time : " + (1f / 60f), log.ToString());
	}
}
