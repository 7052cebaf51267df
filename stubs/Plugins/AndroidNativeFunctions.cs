// Stand-in for the native Android dialogs plugin (AndroidNativeFunctions), not its code: toasts print, and an alert
// prints and waits for the host's `alert positive|negative|neutral` answer.
using System;
using UnityEngine;

public static class AndroidNativeFunctions
{
	// The game's callback takes its DialogInterface enum (button codes -1, -2, -3), declared in the game's
	// assembly, which this one cannot see: it is held as a delegate of one enum parameter.
	static Delegate pending;

	public static void ShowToast(string message)
	{
		Runtime.Print("Toast: " + message);
	}

	public static void ShowAlert(string message, string title, string positiveButton, string negativeButton, string neutralButton, Delegate action)
	{
		pending = action;
		Runtime.Print("Alert: " + title + ": " + message + " [positive: " + positiveButton + "] [negative: " + negativeButton + "] [neutral: " + neutralButton + "]");
	}

	// Host hook for `alert positive|negative|neutral`: the user taps that button of the open alert.
	public static void Answer(string button)
	{
		Delegate action = pending;
		pending = null;
		if (action == null)
		{
			Runtime.Print("Alert: none open");
			return;
		}
		int code = button == "positive" ? -1 : button == "negative" ? -2 : -3;
		action.DynamicInvoke(Enum.ToObject(action.Method.GetParameters()[0].ParameterType, code));
	}
}
