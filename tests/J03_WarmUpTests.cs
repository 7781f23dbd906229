/*
 * Runs LevelLoader's one-time loading in J01's menu scene: prefabs are instantiated under an
 * accumulator to warm up, then cleared away, with audio muted and the loading camera's effects on
 * meanwhile. The Build callback adds the objects the loading touches, among them a PleaseWait
 * sprite with a DOTweenAnimation whose id is FadeOut.
 */
using DG.Tweening;
using UnityEngine;
using Xunit;

public class J03_WarmUpTests : WorldTest
{
	[Fact]
	public void J03_OneTimeLoadingWarmsUpAndCleansUp()
	{
		LevelLoader l = J01_MenuLaunchTests.Menu();
		Host.RegisterPrefab("EnemyExplosion_1[Prefab]", Host.Prefab("Explosion"));
		l.oneTimeLoading_prefabs.Add(Host.Prefab("Bullet"));
		l.oneTimeLoading_prefabs.Add(Host.Prefab("Spark"));
		l.oneTimeLoading_popcornEnemyPrefab = Host.Prefab("Popcorn");
		l.oneTimeLoading_popcornEnemyPrefab.AddComponent<EnemyDestroyer>();
		Transform acc = null, systems = null;
		DOTweenAnimation wait = null;
		Host.Build(() => {
			new GameObject("Aircraft");
			new GameObject("Canvas");
			CameraEffectsTriggerer c = l.oneTimeLoading_cameraEffectsTriggerer = new GameObject("LoadingCamera").AddComponent<CameraEffectsTriggerer>();
			c.glitchComponent = c.gameObject.AddComponent<Colorful.Glitch>();
			c.negativeComponent = c.gameObject.AddComponent<Colorful.Negative>();
			c.grayscaleComponent = c.gameObject.AddComponent<Colorful.Grayscale>();
			systems = new GameObject("Systems").transform;
			systems.gameObject.AddComponent<TemporaryObjectsCreator>();
			systems.gameObject.AddComponent<TimeFreeze>();
			acc = new GameObject("Accumulator").transform;
			l.oneTimeLoading_prefabInstancesAccumulator = acc.gameObject;
			l.mainMenu_GO = new GameObject("MainMenu");
			l.pleaseWait_GO = new GameObject("PleaseWait");
			l.pleaseWait_GO.AddComponent<SpriteRenderer>();
			wait = l.pleaseWait_GO.AddComponent<DOTweenAnimation>();
			wait.id = "FadeOut";
			wait.duration = 0.5f;
		});
		Host.Frame();
		l.StartOneTimeLoading();
		Host.Frame();
		// One frame in there are three instances, the two listed prefabs and the popcorn enemy,
		// which is placed at y 3.5.
		Assert.Equal(3, acc.childCount);
		Assert.Equal(new Vector3(0, 3.5f, 0), acc.FindChild("Popcorn(Clone)").position);
		Assert.Equal(0, AudioListener.volume);
		Assert.True(l.oneTimeLoading_cameraEffectsTriggerer.glitchComponent.enabled);
		Assert.False(l.cameraEffectsTriggerer.glitchComponent.enabled);

		// By 0.7 s the popcorn enemy is gone and three objects have appeared under Systems,
		// leaving the other two instances in place.
		Host.Run(0.7f);
		Assert.Null(acc.FindChild("Popcorn(Clone)"));
		Assert.Equal(3, systems.childCount);
		Assert.Equal(2, acc.childCount);

		// By 2.2 s the accumulator is empty, Canvas is destroyed, Aircraft is reparented under
		// MainMenu and the volume is back to 1; 0.6 s later the please-wait sprite is fully
		// transparent.
		Host.Run(1.5f);
		Assert.Equal(0, acc.childCount);
		Assert.Null(GameObject.Find("Canvas"));
		Assert.Equal(l.mainMenu_GO.transform, GameObject.Find("Aircraft").transform.parent);
		Assert.Equal(1, AudioListener.volume);
		Host.Run(0.6f);
		Assert.Equal(0, wait.GetComponent<SpriteRenderer>().color.a, 3);
		Assert.Empty(Host.errors);
	}
}
