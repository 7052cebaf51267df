/*
 * Keeps one current screen state among the child objects of this scene object and hands queued
 * events to those children. SendEvent can be called from any thread: it appends a PWEvent to a
 * locked list, and Update on the main thread delivers the oldest one per frame to every active
 * child through SendMessage. SetState exits and hides the current StateProcess, finds or creates
 * the child carrying the requested component, shows or hides the white background from that
 * child's tag, then calls SetExtra, Initialize and Init in that order. Awake must run before any
 * SetState, since SetState reads the static instance.
 */
using System;
using System.Collections;
using UnityEngine;

public class Process : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake; SetState dereferences it without a check.
	/// </summary>
	public static Process instance = null;

	public GameObject background;

	public GameObject backgroundWhite;

	public GameObject backgroundCadre;

	/// <summary>
	/// The active state component; null until the first SetState. IsType and the GetProcess methods
	/// dereference it, so calling them earlier throws NullReferenceException.
	/// </summary>
	public static StateProcess stateProcess;

	public string stateRequest = string.Empty;

	/// <summary>
	/// FIFO queue shared between threads; adding and removing both lock on the list object itself.
	/// </summary>
	private static ArrayList messsageList = new ArrayList();

	/// <summary>
	/// Type named by the last SetState that got past the null check; exposed through the state
	/// property.
	/// </summary>
	public static Type _state = null;

	public static void SendEvent(string method, bool success)
	{
		Process.SendEvent(method, success, null, null);
	}

	public static void SendEvent(string method, bool success, object param)
	{
		Process.SendEvent(method, success, param, null);
	}

	/// <summary>
	/// Only enqueues, so receivers see the event on a later frame, in the order the events were
	/// added.
	/// </summary>
	public static void SendEvent(string method, bool success, object param1, object param2)
	{
		PWEvent evt = new PWEvent();
		evt.method = method;
		evt.success = success;
		evt.param1 = param1;
		evt.param2 = param2;
		lock (Process.messsageList)
		{
			Process.messsageList.Add(evt);
		}
	}

	private void Update()
	{
		if (Process.messsageList.Count > 0)
		{
			lock (Process.messsageList)
			{
				// Delivers one event per frame: with three queued, the third reaches the children
				// two frames after the first.
				PWEvent evt = (PWEvent)Process.messsageList[0];
				for (int i = 0; i < base.transform.childCount; i++)
				{
					Transform child = base.transform.GetChild(i);
					// Children hidden by SetState get nothing; DontRequireReceiver lets children
					// without the named method be skipped silently.
					if (child.gameObject.activeInHierarchy)
					{
						child.gameObject.SendMessage(evt.method, evt, SendMessageOptions.DontRequireReceiver);
					}
				}
				// The head is removed only after delivery, still under the lock, so a concurrent
				// SendEvent cannot shift it.
				Process.messsageList.RemoveAt(0);
			}
		}
	}

	public void SetNextState(string stateName)
	{
		// When the name cannot be resolved the error is logged, and SetState then logs a null
		// state and returns without changing anything.
		Type type = Type.GetType(stateName);
		if (type == null)
		{
			UnityEngine.Debug.LogError("Cannot find type " + stateName);
		}
		Process.SetState(type, null, null);
	}

	public static void SetState(Type newState)
	{
		Process.SetState(newState, null, null);
	}

	public static void SetState(Type newState, object extra)
	{
		Process.SetState(newState, extra, null);
	}

	public static void SetState(Type newState, object extra, object extra2)
	{
		if (Game.IsDebugMode)
		{
			UnityEngine.Debug.Log("===================> " + newState + " <===================");
		}
		if (newState != null)
		{
			GoogleAnalytics.LogScreen(newState.ToString());
		}
		Type previousState = null;
		// A null type leaves the current state running and untouched.
		if (newState == null)
		{
			UnityEngine.Debug.LogError("=> NULL STATE");
			return;
		}
		if (Process.stateProcess != null)
		{
			// The outgoing type is passed on through SetExtra so the new state can tell where it
			// came from.
			previousState = Process.stateProcess.GetType();
			Process.stateProcess.Exit();
			Process.stateProcess.gameObject.SetActive(false);
			Process.stateProcess = null;
		}
		Process._state = newState;
		for (int i = 0; i < Process.instance.transform.childCount; i++)
		{
			// Only the first child carrying the component is taken; later children are looped over
			// but not searched.
			if (Process.stateProcess == null)
			{
				Transform child = Process.instance.transform.GetChild(i);
				Process.stateProcess = (child.gameObject.GetComponent(Process._state) as StateProcess);
			}
		}
		if (Process.stateProcess == null)
		{
			// The fallback object gets only a freshly added component, so fields normally assigned
			// on a prepared child stay unset.
			UnityEngine.Debug.LogWarning("Not existing state + " + Process._state.ToString());
			GameObject stateObject = new GameObject();
			stateObject.name = Process._state.ToString();
			stateObject.transform.parent = Process.instance.transform;
			Process.stateProcess = (stateObject.AddComponent(Process._state) as StateProcess);
		}
		else if (!Process.stateProcess.gameObject.activeInHierarchy)
		{
			Process.stateProcess.gameObject.SetActive(true);
		}
		// A "white" tag shows the white background, placed 90 units below its parent's origin when
		// it is first shown; any other tag hides it.
		if (Process.stateProcess.gameObject.tag == "white")
		{
			if (!Process.instance.backgroundWhite.activeInHierarchy)
			{
				Process.instance.backgroundWhite.SetActive(true);
				Process.instance.backgroundWhite.transform.localPosition = -90f * Vector3.up;
			}
		}
		else
		{
			Process.instance.backgroundWhite.SetActive(false);
		}
		// Extras are set first so that Initialize and Init can read them.
		Process.stateProcess.SetExtra(extra, extra2, previousState);
		Process.stateProcess.Initialize();
		Process.stateProcess.Init();
		extra = null;
	}

	public static Type state
	{
		get
		{
			return Process._state;
		}
	}

	public static bool IsType(Type t)
	{
		// The comparison is on the exact type, so a subclass of t does not match.
		return Process.stateProcess.GetType() == t;
	}

	public static T GetProcess<T>() where T : StateProcess
	{
		if (Process.stateProcess.GetType() == typeof(T))
		{
			return Process.stateProcess as T;
		}
		return null;
	}

	public StateProcess GetProcess(Type stateType)
	{
		if (Process.stateProcess.GetType() == stateType)
		{
			return Process.stateProcess;
		}
		return null;
	}

	private void Awake()
	{
		// A second instance only logs; it still replaces the first as the singleton.
		if (Process.instance != null)
		{
			UnityEngine.Debug.LogError("Invalid singleton:!");
		}
		Process.instance = this;
		Local.Init(null);
		for (int i = 0; i < base.transform.childCount; i++)
		{
			Transform child = base.transform.GetChild(i);
			// Children on layer 8 are left as they are; every other child is centred and hidden,
			// so only SetState makes a state visible.
			if (child.gameObject.layer != 8)
			{
				child.GetComponent<RectTransform>().localPosition = Vector3.zero;
				child.gameObject.SetActive(false);
			}
		}
	}

	private void OnGUI()
	{
		if (Game.IsDebugMode && Process.stateProcess != null)
		{
			GUI.contentColor = Color.white;
			GUI.Label(new Rect(0f, 0f, 400f, 50f), Process.stateProcess.ToString().ToLower());
		}
	}
}
