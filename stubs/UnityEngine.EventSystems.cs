// Stand-in for Unity's UnityEngine.EventSystems: Mod.cs imports the namespace and calls nothing in it.
namespace UnityEngine.EventSystems;

public class EventSystem : MonoBehaviour { }
