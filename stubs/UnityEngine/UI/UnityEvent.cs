// Stand-in for Unity's UnityEvent and UnityAction (UnityEngine.Events), not the real engine.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	// Listeners are called in the order they were added; a copy is taken so a listener may change the list.
	public class UnityEvent
	{
		List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveListener(UnityAction call) { calls.Remove(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke() { foreach (UnityAction c in calls.ToArray()) c(); }

		// Instantiate copies components field by field: a clone gets its own list of the same listeners.
		internal T CopyAs<T>() where T : UnityEvent, new() { T e = new T(); e.calls.AddRange(calls); return e; }
	}

	public class UnityEvent<T0>
	{
		List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in calls.ToArray()) c(arg0); }

		internal T CopyAs<T>() where T : UnityEvent<T0>, new() { T e = new T(); e.calls.AddRange(calls); return e; }
	}
}
