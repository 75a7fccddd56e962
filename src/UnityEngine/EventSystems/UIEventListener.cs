/*
 * Forwards a UI component's enable, disable, destroy and rect-size callbacks, plus its per-frame
 * Update, to one swappable handler as named events ("OnEnable", "OnDisable", "OnDestroy",
 * "OnRectChange"). The _has_enable flag tracks whether the component is enabled. SetHandler uses
 * it to close out an old handler and open a new one to match the current state. HandleEvent lets
 * other senders route events through the same handler.
 */
using UnityEngine;

namespace UnityEngine.EventSystems
{
	public class UIEventListener : UIBehaviour, IUIEventListener
	{
		IUIEventHandler _handler;
		bool _has_enable;
		public UIEventListener()
		{
		}
		/// <summary>
		/// Swapping handlers while enabled sends the old one OnDisable then OnDestroy, and the new
		/// one OnEnable. Setting the same handler again does nothing. Passing null only detaches,
		/// after those closing events.
		/// </summary>
		public void SetHandler(IUIEventHandler handler)
		{
			if (_handler == handler)
			{
				return;
			}
			if (_handler != null)
			{
				if (_has_enable)
				{
					_handler.HandleEvent(this, "OnDisable", null);
				}
				_handler.HandleEvent(this, "OnDestroy", null);
			}
			_handler = handler;
			if (_handler != null && _has_enable)
			{
				_handler.HandleEvent(this, "OnEnable", null);
			}
		}
		public IUIEventHandler GetHandler()
		{
			return _handler;
		}
		protected override void OnEnable()
		{
			base.OnEnable();
			_has_enable = true;
			if (_handler != null)
			{
				_handler.HandleEvent(this, "OnEnable", null);
			}
		}
		protected override void OnDisable()
		{
			_has_enable = false;
			if (_handler != null)
			{
				_handler.HandleEvent(this, "OnDisable", null);
			}
			base.OnDisable();
		}
		protected override void OnDestroy()
		{
			if (_handler != null)
			{
				_handler.HandleEvent(this, "OnDestroy", null);
				_handler = null;
			}
			base.OnDestroy();
		}
		protected override void OnRectTransformDimensionsChange()
		{
			if (_handler != null)
			{
				_handler.HandleEvent(this, "OnRectChange", null);
			}
			base.OnRectTransformDimensionsChange();
		}
		void Update()
		{
			if (_handler != null)
			{
				_handler.HandleUpdate();
			}
		}
		public void HandleEvent(UIBehaviour sender, string type, UIEventData eventData)
		{
			if (_handler != null)
			{
				_handler.HandleEvent(sender, type, eventData);
			}
		}
	}
}
