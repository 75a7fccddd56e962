/*
 * Implements an on/off menu switch that fades one or two graphics in or out and reports each
 * change. A click, a submit or MakeClick goes through InternalToggle into Set. Set hands the
 * change to the ToggleGroup when there is one; otherwise it asks listeners through a cancelable
 * PreChange broadcast and then calls SetDirect. SetDirect is the main path that flips m_IsOn,
 * plays the effect and invokes onValueChanged, and the group calls it directly for every member it
 * changes. Enabling registers the toggle with its group and disabling removes it, so only active
 * toggles are members.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Toggle", 35)]
    [RequireComponent(typeof(RectTransform))]
    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler, ICanvasElement
    {
        public Graphic graphic;
        public Graphic graphic2;

        protected Toggle()
        { }

        /// <summary>
        /// Raised by PlayEffect with the current on state and the fade duration, so extra visuals
        /// can follow the same fade.
        /// </summary>
        public event global::Action<bool, float> OnPlayEffectEvent;

        [SerializeField]
        private ToggleGroup m_Group;
        public ToggleGroup group
        {
            get { return m_Group; }
            // Moves the toggle out of its old group and into the new one, then snaps the graphics
            // to the current state without a fade.
            set
            {
                SetToggleGroup(value, true);
                PlayEffect(true);
            }
        }

        public virtual void Rebuild(CanvasUpdate executing)
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetToggleGroup(m_Group, false);
            PlayEffect(true);
        }

        protected override void OnDisable()
        {
            SetToggleGroup(null, false);
            base.OnDisable();
        }

        /// <summary>
        /// Always unregisters from the current group first. When setMemberValue is false the stored
        /// group is kept, so OnDisable can leave and OnEnable can re-register without forgetting
        /// m_Group. Registration only happens while the component is active.
        /// </summary>
        void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (m_Group != null)
                m_Group.UnregisterToggle(this);

            if (setMemberValue)
                m_Group = newGroup;

            if (m_Group != null && IsActive())
                m_Group.RegisterToggle(this);
        }

        [SerializeField]
        [FormerlySerializedAs("m_IsActive")]
        [Tooltip("Is the toggle currently on or off?")]
        private bool m_IsOn;

        public bool isOn
        {
            get { return m_IsOn; }

            set
            {
                Set(value, false);
            }
        }

        public enum ToggleTransition
        {
            None,
            Fade
        }

        public ToggleTransition toggleTransition = ToggleTransition.Fade;

        [System.Serializable]
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>
        /// Turns the toggle off without group bookkeeping, PreChange or onValueChanged; only the
        /// graphics are updated.
        /// </summary>
        internal void ClearSelection()
        {
            m_IsOn = false;
            PlayEffect(true);
        }

        /// <param name="is_click">用户点击触发的</param>
        void Set(bool value, bool is_click)
        {
            // An unchanged value does nothing, so no PreChange is broadcast for it.
            if (m_IsOn == value)
                return;

            if (m_Group != null)
                m_Group.SetToggleValue(this, value, is_click);
            else
            {
                if (!FirePreChange(this, is_click))
                    return;

                SetDirect(value, is_click);
            }
        }

        bool FirePreChange(Toggle toggle, bool is_click)
        {
            // Only user clicks can be canceled; programmatic changes always pass.
            if (is_click)
            {
                var e = GetUIEventData();
                e.item = toggle;
                FireBroadcastEvent("PreChange", e);
                if (e.canceled)
                    return false;
            }
            return true;
        }


        /// <param name="is_click">用户点击触发的</param>
        internal void SetDirect(bool value, bool is_click)
        {
            if (m_IsOn == value)
                return;

            Log.LogUI("Toggle.SetDirect, name:{0}, value:{1}", name, value);

            m_IsOn = value;
            // Only a click on a Fade toggle animates; everything else snaps. Example: a click on a
            // Fade toggle in play mode fades over 0.1 seconds.
            bool instant = !is_click || toggleTransition == ToggleTransition.None;
            PlayEffect(instant);
            onValueChanged.Invoke(m_IsOn);

            // 组内的Change事件由ToggleGroup触发，这里只用于单个Toggle的情况
            if (is_click && group==null)
            {
                FireBroadcastEvent("Change", null);
            }
        }

        private void PlayEffect(bool instant)
        {
            float duration = 0;
            // Outside play mode the duration stays 0, so the result shows at once.
            if (!instant && Application.isPlaying)
            {
                duration = 0.1f;
            }
            var alpha = m_IsOn ? 1f : 0f;
            if (graphic)
                graphic.CrossFadeAlpha(alpha, duration, true);
            if (graphic2)
                graphic2.CrossFadeAlpha(alpha, duration, true);
            if (OnPlayEffectEvent!=null)
                OnPlayEffectEvent(m_IsOn, duration);
        }

        protected override void Start()
        {
            PlayEffect(true);
        }

        private void InternalToggle(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
                return;

            // The change is skipped only when this toggle is on and is the single selected member
            // of a group that forbids switching off. For example, the last on toggle in a radio
            // group stays on, but the click is still fired.
            if (!m_IsOn || m_Group==null || m_Group.allowSwitchOff || m_Group.GetSelectedItemCount()!=1)
            {
                Set(!m_IsOn, true);    

                // A listener may deactivate this object during the change; then no click is fired.
                if (!IsActive())
                    return;
            }    

            FireClick(eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Only the left mouse button toggles.
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            InternalToggle(eventData);            
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            // Submit and MakeClick pass no pointer data to the click.
            InternalToggle(null);
        }

        public override void MakeClick()
        {
            InternalToggle(null);
        }
    }
}
