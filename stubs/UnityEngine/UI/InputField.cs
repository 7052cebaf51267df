// Stand-in for Unity's UI InputField (UnityEngine.UI), not the real engine: holds its text; a change runs onValueChanged, the end of typing onEndEdit.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable, ICloneFixup
	{
		public class OnChangeEvent : UnityEvent<string> { }
		public class SubmitEvent : UnityEvent<string> { }

		public OnChangeEvent onValueChanged = new OnChangeEvent();
		// Run by the host when it has typed into the field.
		public SubmitEvent onEndEdit = new SubmitEvent();

		string current = "";

		public string text
		{
			get { return current; }
			set
			{
				string v = value ?? "";
				if (v == current) return;
				current = v;
				onValueChanged.Invoke(v);
			}
		}

		void ICloneFixup.AfterClone()
		{
			onValueChanged = onValueChanged.CopyAs<OnChangeEvent>();
			onEndEdit = onEndEdit.CopyAs<SubmitEvent>();
		}
	}
}
