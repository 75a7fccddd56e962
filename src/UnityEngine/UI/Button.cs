/*
 * A Selectable with two events: onClick fires for a left click, a submit or MakeClick, and
 * onRepeat fires for left-button pointer repeat events. A nonzero DelayInvokeTime defers the click
 * through a coroutine that waits in unscaled time before invoking onClick and FireClick. When the
 * sibling Image overrides its sprite, SaveProperties and LoadProperties carry the pressed,
 * highlighted and disabled sprites.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Button", 30)]
    public class Button : Selectable, IPointerClickHandler, IPointerRepeatHandler, ISubmitHandler , IPropertiesOwner
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent {}

        // Event delegates triggered on click.
        [FormerlySerializedAs("onClick")]
        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        [FormerlySerializedAs("onRepeat")]
        [SerializeField]
        private ButtonClickedEvent m_OnRepeat = new ButtonClickedEvent();

        /// <summary>
        /// 0 invokes immediately; any other value goes through the WaitInvoke coroutine.
        /// </summary>
        private float m_delayInvokeTime = 0;

        protected Button()
        {}

        public float DelayInvokeTime
        {
            set
            {
                m_delayInvokeTime = value;
            }
        }

        private float _time_next_press;

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        public ButtonClickedEvent onRepeat
        {
            get { return m_OnRepeat; }
            set { m_OnRepeat = value; }
        }

        public override void MakeClick()
        {
            // Passes null event data, as submit does.
            Press(null);
        }

        private void Press (PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
                return;
            
            // Active and interactable state is checked only at press time, not again when a
            // delayed click fires.
            if (m_delayInvokeTime == 0)
            {
                ClickInvoke(eventData);
            }
            else
            {
                StartCoroutine(WaitInvoke(eventData));
            }
        }

        void ClickInvoke(PointerEventData eventData)
        {
            m_OnClick.Invoke();

            FireClick(eventData);
        }

        IEnumerator WaitInvoke(PointerEventData eventData)
        {
            // Unscaled time lets the delay finish while the game is paused.
            float time_end = Time.unscaledTime + m_delayInvokeTime;
            while (Time.unscaledTime < time_end)
            {
                yield return null;
            }
            ClickInvoke(eventData);
        }

        private void Repeat ()
        {
            if (!IsActive() || !IsInteractable())
                return;

            m_OnRepeat.Invoke();

            FireBroadcastEvent("Repeat", null);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Only the left button counts as a click.
            if (eventData.button != PointerEventData.InputButton.Left)
                return;

            Press(eventData);
        }

        public void OnPointerRepeat(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            Repeat();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            Press(null);

            // if we get set disabled during the press
            // don't run the coroutine.
            if (!IsActive() || !IsInteractable())
                return;

            // Shows the pressed look, then OnFinishSubmit restores the current state after the
            // color fade duration.
            DoStateTransition(SelectionState.Pressed, false);
            StartCoroutine(OnFinishSubmit());
        }

        private IEnumerator OnFinishSubmit()
        {

            // The wait runs on unscaled delta time, so it also ends while paused.
            var fadeTime = colors.fadeDuration;
            var elapsedTime = 0f;

            while (elapsedTime < fadeTime)
            {
                elapsedTime += Time.unscaledDeltaTime;
                yield return null;
            }

            DoStateTransition(currentSelectionState, false);
        }

        public void SaveProperties(Dictionary<string, object> ht)
        {
            var img = GetComponent<Image>();
            // Dictionary.Add throws if any of these keys is already present.
            if (img && img.IsSpriteOverride)
            {
                var ss = this.spriteState;
                ht.Add("pressedSprite", ss.pressedSprite);
                ht.Add("highlightedSprite", ss.highlightedSprite);
                ht.Add("disabledSprite", ss.disabledSprite);
            }
        }

        public void LoadProperties(Dictionary<string, object> ht)
        {
            // A non-empty dictionary must hold all three keys, or the indexer throws; spriteState
            // is a struct, so it is copied, edited, then assigned back.
            if (ht.Count > 0)
            {
                var ss = this.spriteState;
                ss.pressedSprite = (Sprite)ht["pressedSprite"];
                ss.highlightedSprite = (Sprite)ht["highlightedSprite"];
                ss.disabledSprite = (Sprite)ht["disabledSprite"];
                this.spriteState = ss;
            }
        }
    }
}
