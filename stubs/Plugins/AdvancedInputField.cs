// Stand-in for the AdvancedInputField UI plugin (AdvancedInputFieldPlugin), not its code: the field holds its text,
// runs its post filter when the text is entered and shows it through its live filter in a child Text, if it has one.
using System;
using UnityEngine;

namespace AdvancedInputFieldPlugin
{
	// Changes the text shown while typing; the caret methods map positions between the typed and the shown text.
	public abstract class LiveProcessingFilter
	{
		public abstract string ProcessText(string text, int caretPosition);
		public abstract int DetermineCaret(string text, string processedText, int processedCaretPosition);
		public abstract int DetermineProcessedCaret(string text, int caretPosition, string processedText);
	}

	// Changes the text once typing ends; false leaves it as typed.
	public abstract class PostProcessingFilter
	{
		public abstract bool ProcessText(string text, out string filteredText);
	}

	public class AdvancedInputField : MonoBehaviour
	{
		public LiveProcessingFilter liveProcessingFilter;
		public PostProcessingFilter postProcessingFilter;

		string text = string.Empty;

		// Setting it is typing the whole text and leaving the field.
		public string Text
		{
			get { return text; }
			set
			{
				text = value ?? string.Empty;
				string filtered;
				if (postProcessingFilter != null && postProcessingFilter.ProcessText(text, out filtered))
					text = filtered;
				UnityEngine.UI.Text label = GetComponentInChildren<UnityEngine.UI.Text>();
				if (label != null)
					label.text = liveProcessingFilter != null ? liveProcessingFilter.ProcessText(text, text.Length) : text;
			}
		}
	}

	// The device has no native on-screen keyboard, so there is no keyboard to listen to.
	public class NativeKeyboard
	{
		event Action<int> heightChanged;

		public void AddKeyboardHeightChangedListener(Action<int> listener) { heightChanged += listener; }
		public void RemoveKeyboardHeightChangedListener(Action<int> listener) { heightChanged -= listener; }
	}

	public static class NativeKeyboardManager
	{
		public static NativeKeyboard Keyboard { get { return null; } }
	}
}
