using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Every test starts from an empty engine world.
public abstract class WorldTest
{
	protected WorldTest() { Host.Reset(); }
}
