// Stand-in for UnityEngine.EventSystems' UIBehaviour, the base of the UI components (the engine is not available here).
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}
}
