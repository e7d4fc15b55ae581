// Stand-in for Unity's UnityEngine.Events: an event that calls its listeners when invoked.
using System.Collections.Generic;

namespace UnityEngine.Events;

public delegate void UnityAction();

public class UnityEvent
{
	private readonly List<UnityAction> listeners = new();

	public void AddListener(UnityAction call) => listeners.Add(call);

	public void Invoke() => listeners.ForEach(call => call());
}
