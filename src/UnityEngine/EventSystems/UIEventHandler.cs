/*
 * Turns the "OnEnable", "OnDisable" and "OnDestroy" event strings into a paired
 * init/show/hide/term cycle, where each On hook is followed by its Post hook. Flags let each step
 * run only once until its opposite step has run. Every event, lifecycle or not, then goes to
 * OnHandleEvent, and HandleUpdate calls the update hooks only while the handler is shown.
 */
using UnityEngine;
using System;


namespace UnityEngine.EventSystems
{
	public abstract class UIEventHandler : IUIEventHandler
	{
		private bool _has_init = false;
		private bool _has_show = false;
		private bool _is_init_or_show = false;

		public void HandleEvent(UIBehaviour sender, string type, UIEventData eventData)
		{
			switch (type)
			{
			// Init always comes before show, so the first enable runs OnInit, PostInit, OnShow and
			// PostShow in that order; later enables run only the show pair.
			case "OnEnable":
				{
					CheckInit();
					CheckShow();
				}
				break;
			case "OnDisable":
				{
					CheckHide();
				}
				break;
			// Hide runs before term, so a shown object that is destroyed still gets OnHide before
			// OnTerm; an object that is already hidden gets only the term step.
			case "OnDestroy":
				{
					CheckHide();
					CheckTerm();
				}
				break;
			}

			OnHandleEvent(sender, type, eventData);
		}

		public void HandleUpdate()
		{
			if (_has_show)
			{
				OnUpdate();
				PostUpdate();
			}
		}

		protected abstract void OnHandleEvent(UIBehaviour sender, string type, UIEventData eventData);
        
		private void CheckInit() {
			if (!_has_init) {
		    	// IsInitOrShow reads true while the hooks run, and _has_init is set first, so an
		    	// enable event raised from inside OnInit does not start init again.
		    	_is_init_or_show = true;
		        _has_init  = true;
		        try{
					OnInit();
					PostInit();
				}catch (Exception e){
					MyExpception.HandleException(e);
				}
				_is_init_or_show = false;
		    }
		}
		
		private void CheckShow() {
			if (!_has_show) {
				_is_init_or_show = true;
				_has_show = true;
				try{
					OnShow();
					PostShow();
				}catch (Exception e){
					MyExpception.HandleException(e);
				}				
				_is_init_or_show = false;
		    }
		}
		
		private void CheckHide() {
			if (_has_show) {
		        // The flag is cleared before the hooks run, so HandleUpdate stops calling OnUpdate
		        // even if OnHide throws.
		        _has_show = false;
		        try{
                    OnHide();
                    PostHide();
				}catch (Exception e){
					MyExpception.HandleException(e);
				}
		    }
		}
		
		private void CheckTerm() {
			if (_has_init) {
				_has_init = false;
				try{
				    OnTerm();
				    PostTerm();
				}catch (Exception e){
					MyExpception.HandleException(e);
				}
			}
		}

		protected virtual void OnInit()
		{
		}

		protected virtual void OnShow()
		{
		}

		protected virtual void OnHide()
		{
		}

		protected virtual void OnTerm()
		{
		}

		protected virtual void OnUpdate()
		{
		}

		protected virtual void PostInit()
		{
		}

		protected virtual void PostShow()
		{
		}

		protected virtual void PostHide()
		{
		}

		protected virtual void PostTerm()
		{
		}

		protected virtual void PostUpdate()
		{
		}
		
		public bool HasInit
		{
			get
			{
				return _has_init;
			}
		}

		public bool HasShow
		{
			get
			{
				return _has_show;
			}
		}

		public bool Visible
		{
			get
			{
				return _has_show;
			}
		}
		public bool IsInitOrShow
		{
			get
			{
                return _is_init_or_show;
			}			
		}
	}
}
