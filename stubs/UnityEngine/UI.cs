// Stand-in for Unity's UI (UnityEngine.UI): Toggle and Text as component types only; nothing is drawn.
namespace UnityEngine.UI
{
	public class Toggle : MonoBehaviour
	{
	}

	public class Text : MonoBehaviour
	{
	}
}
