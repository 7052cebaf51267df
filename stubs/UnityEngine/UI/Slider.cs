// Stand-in for Unity's UI Slider (UnityEngine.UI), not the real engine: the value stays within its range and a change runs onValueChanged.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable, ICloneFixup
	{
		public class SliderEvent : UnityEvent<float> { }

		public SliderEvent onValueChanged = new SliderEvent();

		float current;
		float min = 0f;
		float max = 1f;

		public float value
		{
			get { return current; }
			set
			{
				float v = Mathf.Clamp(value, min, max);
				if (v == current) return;
				current = v;
				onValueChanged.Invoke(v);
			}
		}

		public float minValue { get { return min; } set { min = value; this.value = current; } }
		public float maxValue { get { return max; } set { max = value; this.value = current; } }

		void ICloneFixup.AfterClone() { onValueChanged = onValueChanged.CopyAs<SliderEvent>(); }
	}
}
