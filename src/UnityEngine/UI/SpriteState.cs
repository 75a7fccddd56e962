/*
 * Keeps the three state sprites of a Selectable together with a saved identifier for each.
 * ClearResource records each sprite's identifier through a saver and may null the sprites.
 * LoadResource later turns those identifiers back into sprites through a loader, passing along the
 * component given to SetComponent.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace UnityEngine.UI
{
    // Structure that stores the state of the 'Selectable' object.
    [Serializable]
        public struct SpriteState : IResourceOwner
    {
        /// <summary>
        /// The former names let data saved under older field names still load into this field.
        /// </summary>
        [FormerlySerializedAs("m_SelectedSprite")]
        [FormerlySerializedAs("highlightedSprite")]
        [SerializeField]
        private Sprite m_HighlightedSprite;
        [SerializeField]
        private string m_HighlightedSprite_id;

        [FormerlySerializedAs("pressedSprite")]
        [SerializeField]
        private Sprite m_PressedSprite;
        [SerializeField]
        private string m_PressedSprite_id;

        [FormerlySerializedAs("disabledSprite")]
        [SerializeField]
        private Sprite m_DisabledSprite;
        [SerializeField]
        private string m_DisabledSprite_id;

        /// <summary>
        /// This field is not serialized, so SetComponent must run before LoadResource. Because
        /// SpriteState is a struct, calling SetComponent on a copy leaves the stored value
        /// unchanged.
        /// </summary>
        private Component _comp;

        // The Sprite to draw when the Selectable is in the highlighted state.
        public Sprite highlightedSprite { get { return m_HighlightedSprite; } set { m_HighlightedSprite = value; } }

        // The Sprite to draw when the Selectable is in the pressed state.
        public Sprite pressedSprite { get { return m_PressedSprite; } set { m_PressedSprite = value; } }

        // The Sprite to draw when the Selectable is in the disabled state.
        public Sprite disabledSprite { get { return m_DisabledSprite; } set { m_DisabledSprite = value; } }

        public void SetComponent(Component comp)
        {
            _comp = comp;
        }

        public void ClearResource(IResourceSaver saver)
        {
            m_PressedSprite_id = saver.SpriteToId(pressedSprite);
            m_DisabledSprite_id = saver.SpriteToId(disabledSprite);
            m_HighlightedSprite_id = saver.SpriteToId(highlightedSprite);

            // The identifiers are written first, so the sprites can be nulled here and still be
            // restored later.
            if (saver.IsDoClear)
            {
                pressedSprite = null;
                disabledSprite = null;
                highlightedSprite = null;
            }
        }

        /// <summary>
        /// Every sprite is replaced by the loader's result, even one that was never cleared.
        /// </summary>
        public void LoadResource(IResourceLoader loader)
        {
            pressedSprite = loader.SpriteFromId(_comp, m_PressedSprite_id);
            disabledSprite = loader.SpriteFromId(_comp, m_DisabledSprite_id);
            highlightedSprite = loader.SpriteFromId(_comp, m_HighlightedSprite_id);
        }
    }
}
