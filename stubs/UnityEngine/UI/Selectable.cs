// Stand-in for Unity's UI Selectable and Button (UnityEngine.UI), not the real engine: onClick runs its listeners when the host presses the button.
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public abstract class Selectable : UIBehaviour
	{
		Image targetImage;

		// The graphic the button colours: the Image on the same object unless one was set.
		public Image image
		{
			get { if (targetImage == null) targetImage = GetComponent<Image>(); return targetImage; }
			set { targetImage = value; }
		}
	}

	public class Button : Selectable, ICloneFixup
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		void ICloneFixup.AfterClone() { onClick = onClick.CopyAs<ButtonClickedEvent>(); }
	}
}
