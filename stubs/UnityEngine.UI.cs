// Stand-in for Unity's UnityEngine.UI: the toggle whose state the game's settings read.
namespace UnityEngine.UI;

public class Toggle : Component
{
	/// <summary>
	/// A plain field here; Unity's isOn is a property that raises onValueChanged.
	/// </summary>
	public bool isOn;
}
