/*
 * Holds optional size limits for one element in the shared layout state. Each value is -1 when
 * unset, and the Get methods turn a size measured elsewhere into the size this element wants. A
 * change of value, enabling, disabling, reparenting or an animated property marks the layout
 * dirty. The limits can be written to and read back from a string-keyed dictionary.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[ExecuteInEditMode]
	[AddComponentMenu("Layout/Layout Element", 140)]
	[RequireComponent (typeof (RectTransform))]
	public class LayoutElement : UIBehaviour, IPropertiesOwner
	{
		/// <summary>
		/// A negative value means unset; every Get method checks &gt;= 0 before using a limit.
		/// </summary>
		[SerializeField] private float m_MinWidth = -1f;
		[SerializeField] private float m_MinHeight = -1f;
		[SerializeField] private float m_MaxWidth = -1f;
		[SerializeField] private float m_MaxHeight = -1f;
		[SerializeField] private float m_PreferredWidth = -1f;
		[SerializeField] private float m_PreferredHeight = -1f;
		[SerializeField] private float m_FlexibleWidth = -1f;
		[SerializeField] private float m_FlexibleHeight = -1f;

		protected LayoutElement()
		{}

		/// <summary>
		/// Setters mark the layout dirty only when the stored value actually changes.
		/// </summary>
		public virtual float minWidth { get { return m_MinWidth; } set { if (SetPropertyUtility.SetStruct(ref m_MinWidth, value)) SetDirty(); } }
		public virtual float minHeight { get { return m_MinHeight; } set { if (SetPropertyUtility.SetStruct(ref m_MinHeight, value)) SetDirty(); } }
		public virtual float maxWidth { get { return m_MaxWidth; } set { if (SetPropertyUtility.SetStruct(ref m_MaxWidth, value)) SetDirty(); } }
		public virtual float maxHeight { get { return m_MaxHeight; } set { if (SetPropertyUtility.SetStruct(ref m_MaxHeight, value)) SetDirty(); } }
		public virtual float preferredWidth { get { return m_PreferredWidth; } set { if (SetPropertyUtility.SetStruct(ref m_PreferredWidth, value)) SetDirty(); } }
		public virtual float preferredHeight { get { return m_PreferredHeight; } set { if (SetPropertyUtility.SetStruct(ref m_PreferredHeight, value)) SetDirty(); } }
		public virtual float flexibleWidth { get { return m_FlexibleWidth; } set { if (SetPropertyUtility.SetStruct(ref m_FlexibleWidth, value)) SetDirty(); } }
		public virtual float flexibleHeight { get { return m_FlexibleHeight; } set { if (SetPropertyUtility.SetStruct(ref m_FlexibleHeight, value)) SetDirty(); } }

		/// <summary>
		/// Only the first matching rule applies: a set preferred width replaces the input outright;
		/// otherwise the input is raised to min or lowered to max. Example: input 50 with min 80
		/// gives 80, but with preferred 100 it gives 100 whatever min and max say.
		/// </summary>
		public float GetBestWidth (float value) {
			if (m_PreferredWidth >= 0) {
				value = m_PreferredWidth;
			} else if (m_MinWidth >= 0 && value < m_MinWidth) {
				value = m_MinWidth;
			} else if (m_MaxWidth >= 0 && value > m_MaxWidth) {
				value = m_MaxWidth;
			}
			return value;
		}

		public float GetBestHeight (float value) {
			if (m_PreferredHeight >= 0) {
				value = m_PreferredHeight;
			} else if (m_MinHeight >= 0 && value < m_MinHeight) {
				value = m_MinHeight;
			} else if (m_MaxHeight >= 0 && value > m_MaxHeight) {
				value = m_MaxHeight;
			}
			return value;
		}

		/// <summary>
		/// A set flexible width replaces the input; an unset one passes the input through
		/// unchanged.
		/// </summary>
		public float GetFlexibleWidth (float value) {
			if (m_FlexibleWidth >= 0) {
				value = m_FlexibleWidth;
			}
			return value;
		}

		public float GetFlexibleHeight (float value) {
			if (m_FlexibleHeight >= 0) {
				value = m_FlexibleHeight;
			}
			return value;
		}

		protected override void OnInitState () {
			// Registers this element with the shared state so the layout pass can query its
			// limits.
			state.SetElement(this);
		}

		#region Unity Lifetime calls

		protected override void OnEnable()
		{
			base.OnEnable();
			SetDirty();
		}

		#endregion

		internal override void _OnTransformParentChanged()
		{
			SetDirty();
		}

		protected override void OnDisable()
		{
			// Marks the layout dirty before the base disable runs.
			SetDirty();
			base.OnDisable();
		}

		protected override void OnDidApplyAnimationProperties()
		{
			SetDirty();
		}

		internal override void _OnBeforeTransformParentChanged()
		{
			SetDirty();
		}

		protected void SetDirty()
		{
			SetLayoutDirty();
		}

		/// <summary>
		/// Dictionary.Add throws if a key is already present, so the dictionary must not already
		/// hold any of these names.
		/// </summary>
		public virtual void SaveProperties (Dictionary<string, object> ht) {
			ht.Add("minWidth", minWidth);
			ht.Add("minHeight", minHeight);
			ht.Add("maxWidth", maxWidth);
			ht.Add("maxHeight", maxHeight);

			ht.Add("preferredWidth", preferredWidth);
			ht.Add("preferredHeight", preferredHeight);
			ht.Add("flexibleWidth", flexibleWidth);
			ht.Add("flexibleHeight", flexibleHeight);
		}

		/// <summary>
		/// Every key must exist and hold a boxed float, or the indexer or the cast throws.
		/// Assigning through the properties marks the layout dirty for each changed value.
		/// </summary>
		public virtual void LoadProperties (Dictionary<string, object> ht) {
			minWidth = (float)ht["minWidth"];
			minHeight = (float)ht["minHeight"];
			maxWidth = (float)ht["maxWidth"];
			maxHeight = (float)ht["maxHeight"];

			preferredWidth = (float)ht["preferredWidth"];
			preferredHeight = (float)ht["preferredHeight"];
			flexibleWidth = (float)ht["flexibleWidth"];
			flexibleHeight = (float)ht["flexibleHeight"];
		}
	}
}
