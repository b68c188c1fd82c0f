// The maker's framework that every job rests on, driven through the game's own classes.
using UnityEngine;
using UnityEngine.UI;
using PelvovelGuard;
using Xunit;

public class FrameworkTests : GameTest
{
	[Fact]
	public void SpellRunsThroughItsStateCoroutines()
	{
		// particleHeal is assigned before StartSpell. One frame after the start the spell is
		// ACTIVE with onActive set, and 2.2 s later it has moved to DEACTIVE with onActive
		// cleared.
		N5SpellHeal heal = new GameObject("Spells").AddComponent<N5SpellHeal>();
		heal.particleHeal = new GameObject("Heal").AddComponent<ParticleSystem>();

		heal.StartSpell();
		StandIn.Step();
		Assert.Equal(N5Spell.SpellState.ACTIVE, heal.GetState());
		Assert.True(heal.onActive);

		StandIn.Wait(2.2f);
		Assert.Equal(N5Spell.SpellState.DEACTIVE, heal.GetState());
		Assert.False(heal.onActive);
	}

	[Fact]
	public void EventReachesListenerUntilRemoved()
	{
		// The new loading component is expected to receive EVENT_READ_TABLE and copy the payload
		// into fillAmount; once RemoveListener has run, a later broadcast leaves the value at 0.5.
		N5Loading loading = new GameObject("Loading").AddComponent<N5Loading>();
		loading.imageReadProgress = new GameObject("Progress").AddComponent<Image>();

		LsEventListener.Broadcast("EVENT_READ_TABLE", 0.5f);
		Assert.Equal(0.5f, loading.imageReadProgress.fillAmount);

		LsEventListener.RemoveListener(loading);
		LsEventListener.Broadcast("EVENT_READ_TABLE", 0.9f);
		Assert.Equal(0.5f, loading.imageReadProgress.fillAmount);
	}

	[Fact]
	public void KnightTableIsReadByColumnAndKey()
	{
		N5CSVParserKnight table = new N5CSVParserKnight();
		table.Load();

		// Rows are looked up by id and columns by header name, and an unknown id gives null; the
		// test also expects 10002 to have more Power than 10001.
		Assert.Equal("Knight_Normal", table.GetString(10001, "Prefabs"));
		Assert.True(int.Parse(table.GetString(10002, "Power")) > int.Parse(table.GetString(10001, "Power")));
		Assert.Null(table.GetString(99998, "Power"));
		Assert.NotEmpty(table.GetKnightGC());
	}

	[Fact]
	public void SecureValueSurvivesSetAndGet()
	{
		// The value 1234567890123 is beyond int range, so the test checks a real long round trip.
		CSecureVar<long> gold = new CSecureVar<long>(7);
		Assert.Equal(7, gold.Get());
		gold.Set(1234567890123);
		Assert.Equal(1234567890123, gold.Get());
	}

	[Fact]
	public void PooledPrefabIsHandedOutAndTakenBack()
	{
		GameObject prefab = new GameObject("Hit");
		// The prefab returns itself after 1 s, so at 1.2 s the copy is inactive; the next Take
		// hands back that same instance, and an unknown name gives null.
		prefab.AddComponent<N5DelayedReturn>().delay = 1f;
		StandIn.MakePrefab(prefab);
		LsObjectPool pool = new GameObject("Pool").AddComponent<LsObjectPool>();
		pool.prefabs = new[] { prefab };

		GameObject hit = LsObjectPool.Static.Take("Hit");
		hit.SetActive(true);
		StandIn.Wait(1.2f);
		Assert.False(hit.activeSelf);
		Assert.Same(hit, LsObjectPool.Static.Take("Hit"));
		Assert.Null(LsObjectPool.Static.Take("Nothing"));
	}
}
