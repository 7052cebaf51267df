// Stand-in for Unity's UIBehaviour (UnityEngine.EventSystems), the base of the UI components, not the real engine.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
	}
}
