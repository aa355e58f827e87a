// Stand-in for the engine's UI components (UnityEngine.UI). The scripts import the namespace but
// draw their menus with another library, so only a text component is here; it keeps its values.
namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
	}

	public class Text : Graphic
	{
		public virtual string text { get; set; } = "";
	}
}
