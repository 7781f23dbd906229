using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Every test starts from an empty engine world.
public abstract class WorldTest
{
	protected WorldTest() { Host.Reset(); }

	// The level's Systems object (objects creator, time freeze, referencer), the cameras' shaker and the ripple camera.
	protected static void LevelSystems()
	{
		GameObject systems = new GameObject("Systems");
		systems.AddComponent<TemporaryObjectsCreator>();
		systems.AddComponent<TimeFreeze>();
		systems.AddComponent<Referencer>();
		new GameObject("CamerasShaker").AddComponent<Shaker>();
		new GameObject("RippleCamera_3").AddComponent<RippleEffect>();
	}
}
