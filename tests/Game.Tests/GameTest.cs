using System;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a blank engine and a fresh save, and fails if a script threw on the way.
public abstract class GameTest : IDisposable {
	protected GameTest() {
		Host.Reset();
		ResetCatalogues();
	}

	// The plain singletons, as MainMenuManager resets them when the save is deleted.
	protected static void ResetCatalogues() {
		SaveData.instance = null;
		PlayerDataController.instance = null;
		CharacterListingData.instance = null;
		NameListingData.instance = null;
		// ParticleMan keeps the particle prefabs of an earlier test's scene; a fresh one loads none.
		typeof(ParticleMan.ParticleMan).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	// Inspector fields, set and read as the editor would, on any access level.
	protected static FieldInfo Field(object o, string name) {
		for (Type t = o.GetType(); t != null; t = t.BaseType) {
			var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (f != null) return f;
		}
		throw new ArgumentException(name);
	}
	protected static T Get<T>(object o, string name) { return (T)Field(o, name).GetValue(o); }
	protected static T Set<T>(T o, string name, object value) { Field(o, name).SetValue(o, value); return o; }

	protected static GameObject Child(GameObject parent, string name, bool active = true) {
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.SetActive(active);
		return go;
	}

	protected static T Child<T>(GameObject parent, string name) where T : Component {
		return Child(parent, name).AddComponent<T>();
	}

	// Ticks frames until the condition holds, failing after the given seconds of game time.
	protected static void RunUntil(Func<bool> condition, float seconds = 10f) {
		float end = Time.unscaledTime + seconds;
		while (!condition()) {
			Assert.True(Time.unscaledTime < end, "timed out");
			Host.Tick();
		}
	}

	public virtual void Dispose() {
		Assert.Empty(Host.exceptions);
	}
}
