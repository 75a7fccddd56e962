/*
 * Base component for UI behaviours that binds each one to a UIState on the same GameObject and
 * passes layout and graphic dirty marks on to it. OnEnable runs InitState once, which finds or
 * adds the UIState, registers this behaviour with it and then calls OnInitState.
 * FireBroadcastEvent sends each event first to the static BordcastEvent subscribers and then to an
 * IUIEventListener found from this object up through its parents.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof (UIState))]
    public abstract class UIBehaviour : MonoBehaviour
    {
        [System.NonSerialized]
        private bool _has_init_state;
        [System.NonSerialized]
        private UIState _state;

        public static event BroadcastEventHandler BordcastEvent;
        
        private static UIEventData m_UIEventData = null;

        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
            // InitState may already have run with an explicit state; the flag makes every later
            // enable skip it, so the behaviour is registered with its UIState only once.
            if (!_has_init_state)
            {
                this.InitState(null);
            }
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive()
        {
            return this.enabled && this.isActiveAndEnabled && this.gameObject.activeInHierarchy;
        }

        protected virtual void OnRectTransformDimensionsChange()
        {
        }

        internal virtual void _OnBeforeTransformParentChanged()
        {
        }

        internal virtual void _OnTransformParentChanged()
        {
        }

        protected virtual void OnDidApplyAnimationProperties()
        {
        }

        protected virtual void OnCanvasGroupChanged()
        {
        }

        protected virtual void OnCanvasHierarchyChanged()
        {
        }

        protected virtual UIEventData GetUIEventData()
        {
            // One static instance is shared by every UIBehaviour and reset on each call, so a
            // caller must use the returned data before the next GetUIEventData call anywhere
            // overwrites it.
            if (m_UIEventData == null) {
                m_UIEventData = new UIEventData();
            }

            m_UIEventData.Reset();
            return m_UIEventData;
        }

        protected void FireBroadcastEvent(string type, UIEventData data = null)
        {
            // Static subscribers receive every event from every UIBehaviour before the parent
            // listener does, and data may be null.
            if (BordcastEvent != null)
            {
                BordcastEvent(this, type, data);
            }
            // The lookup starts at this GameObject; when no IUIEventListener is found, only the
            // static subscribers see the event.
            IUIEventListener listener = ugui_ext.GetComponentInParentEx(gameObject, typeof(IUIEventListener)) as IUIEventListener;
            if (listener != null)
            {
                listener.HandleEvent(this, type, data);
            }
        }

        public UIState state
        {
            get
            {
                return _state;
            }
        }

        /// <summary>
        /// Reads and writes go straight to the UIState, so every behaviour registered with the same
        /// state shares this value; before InitState has run, _state is null and access throws a
        /// NullReferenceException.
        /// </summary>
        public object data
        {
            get
            {
                return _state.data;
            }
            set
            {
                _state.data = value;
            }
        }

        public void RebuildSelfLayout(bool force_rebuild)
        {
            _state.RebuildSelfLayout(force_rebuild);
        }

        public bool IsLayoutGroup
        {
            get
            {
                return _state.IsLayoutRoot;
            }
        }

        /// <summary>
        /// The first call wins, and later calls return early even when they pass a different state.
        /// A null state means the UIState on this GameObject is reused or added and CheckInit is
        /// run on it, while a state passed in is used as given. OnInitState runs last, so overrides
        /// see _state already bound.
        /// </summary>
        public void InitState(UIState state)
        {
            if (_has_init_state)
            {
                return;
            }
            _has_init_state = true;
            if (state == null)
            {
                state = this.GetComponent<UIState>();
                if (state == null)
                {
                    state = this.gameObject.AddComponent<UIState>();
                }
                state.CheckInit();
            }
            state.AddBehaviour(this);
            _state = state;
            OnInitState();
        }

        protected virtual void OnInitState()
        {

        }

        // Mark the UI object

        public void SetLayoutDirty()
        {
            // The check uses Unity's object bool, so nothing happens before InitState or after the
            // UIState component is destroyed.
            if(_state)
                _state.SetLayoutDirty();
        }

        public void SetLayoutDirtySelf()
        {
        }

        public void SetLayoutDirtyOnSizeChange()
        {
            // The mark is skipped while the canvas is rebuilding layout, and only a layout root
            // passes it on, so a size change never dirties layout from inside a rebuild.
            if(CanvasUpdateRegistry.IsRebuildingLayout())
                return;

            if (_state && _state.IsLayoutRoot)
                _state.SetLayoutDirty();
        }

        public void SetGraphicDirty()
        {
            if (_state)
                _state.SetGraphicDrity();
        }
    }
}
