// Stand-in for Unity's MonoBehaviour, coroutines and Invoke (UnityEngine.dll). Written for this
// build: no Unity here. Host.Tick runs the messages and resumes coroutines in Unity's frame order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction {
		internal enum Wait { Frame, Seconds, EndOfFrame, Fixed, Other }
		internal readonly MonoBehaviour owner;
		internal readonly string methodName;
		internal readonly IEnumerator root;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal Wait wait;
		internal float resumeAt;
		internal Coroutine other;
		internal bool done;
		internal int lastFrame = -1;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			this.owner = owner; root = routine; this.methodName = methodName;
			stack.Push(routine);
		}

		// Runs the routine up to its next yield and records what it waits for.
		internal void Step() {
			lastFrame = Host.frame;
			while (!done) {
				var top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(); return; }
				if (!more) {
					stack.Pop();
					if (stack.Count == 0) { Finish(); return; }
					continue;
				}
				var cur = top.Current;
				switch (cur) {
					case null: wait = Wait.Frame; return;
					case WaitForSeconds w: wait = Wait.Seconds; resumeAt = Time.time + w.seconds; return;
					case WaitForEndOfFrame _: wait = Wait.EndOfFrame; return;
					case WaitForFixedUpdate _: wait = Wait.Fixed; return;
					case Coroutine c:
						if (c.done) continue;
						wait = Wait.Other; other = c; return;
					case IEnumerator e: stack.Push(e); continue;
					default: wait = Wait.Frame; return;
				}
			}
		}

		internal void Finish() { done = true; Host.coroutines.Remove(this); }
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;
		internal readonly List<Invocation> invokes = new List<Invocation>();

		internal sealed class Invocation { public string method; public float at; public float repeat; }


		internal override void ResetEngineState() {
			awoken = false; started = false;
			typeof(MonoBehaviour).GetField("invokes", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(this, new List<Invocation>());
		}

		internal void EnsureAwake() {
			if (awoken || destroyed) return;
			awoken = true;
			Call("Awake");
		}
		internal void CallEnable() { Call("OnEnable"); }
		internal void CallDisable() { Call("OnDisable"); }

		internal void Call(string message, object arg = null) {
			var m = Messages.Find(GetType(), message, arg);
			if (m == null) return;
			Host.Guard(() => {
				var r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (r is IEnumerator e) StartCoroutine(e);
			});
		}
		internal bool Has(string message) { return Messages.All(GetType(), message).Length > 0; }

		public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value) {
			var m = Messages.Find(GetType(), methodName, value);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { Messages.Convert(value, m.GetParameters()[0].ParameterType) }) as IEnumerator;
			return r == null ? null : Begin(r, methodName);
		}
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }

		Coroutine Begin(IEnumerator routine, string name) {
			if (!gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + gameObject.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine, name);
			Host.coroutines.Add(c);
			c.Step();
			return c;
		}

		// As in Unity, a name stops only the coroutines that were started by that name.
		public void StopCoroutine(string methodName) {
			foreach (var c in Host.coroutines.Where(c => c.owner == this && c.methodName == methodName).ToList()) c.Finish();
		}
		public void StopCoroutine(IEnumerator routine) {
			foreach (var c in Host.coroutines.Where(c => c.owner == this && c.root == routine).ToList()) c.Finish();
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.Finish(); }
		public void StopAllCoroutines() {
			foreach (var c in Host.coroutines.Where(c => c.owner == this).ToList()) c.Finish();
		}

		public void Invoke(string methodName, float time) {
			invokes.Add(new Invocation { method = methodName, at = Time.time + time, repeat = -1f });
		}
		public void InvokeRepeating(string methodName, float time, float repeatRate) {
			invokes.Add(new Invocation { method = methodName, at = Time.time + time, repeat = repeatRate });
		}
		public void CancelInvoke() { invokes.Clear(); }
		public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.method == methodName); }
		public bool IsInvoking() { return invokes.Count > 0; }
		public bool IsInvoking(string methodName) { return invokes.Any(i => i.method == methodName); }

		internal void RunInvokes() {
			foreach (var inv in invokes.ToArray()) {
				if (destroyed || !gameObject.activeInHierarchy) return;
				if (!invokes.Contains(inv) || Time.time < inv.at) continue;
				if (inv.repeat > 0f) inv.at += inv.repeat; else invokes.Remove(inv);
				// A method that is not found is skipped here without a message, while Unity logs
				// an error for an Invoke it cannot call.
				Call(inv.method);
			}
		}

		public static void print(object message) { Debug.Log(message); }
	}
}
