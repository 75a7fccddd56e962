/*
 * The string events of the fork's widgets. A UIBehaviour raises an event with FireBroadcastEvent:
 * BroadcastEventHandler subscribers of UIBehaviour.BordcastEvent see every one, and the nearest
 * IUIEventListener from the sender up through its parents gets it next. A UIEventListener passes
 * what it gets, plus its own enable, disable, destroy and update, on to one IUIEventHandler.
 */
using UnityEngine;

namespace UnityEngine.EventSystems
{
	public delegate void BroadcastEventHandler(UIBehaviour sender, string type, UIEventData eventData);

	public interface IUIEventListener
	{
		void HandleEvent(UIBehaviour sender, string type, UIEventData eventData);
	}

	public interface IUIEventHandler
	{
		void HandleEvent(UIBehaviour sender, string type, UIEventData eventData);

		/// <summary>
		/// Called once a frame by the listener that holds the handler.
		/// </summary>
		void HandleUpdate();
	}
}
