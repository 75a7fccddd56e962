/*
 * Shows an integer as a row of sprite images, one child object per digit plus an optional sign.
 * Setting Value or loading properties calls UpdateUI, which gets the ordered sprites from
 * GetItemList and then reuses, creates or hides child objects to match. ClearResource turns the
 * sprite fields into string ids through a saver, and LoadResource turns them back through a
 * loader, so the sprite references can be dropped and restored later.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {

	[AddComponentMenu("UI/Extend/ArtNumber")]
	[ExecuteInEditMode]
	public class ArtNumber : UIBehaviour, IResourceOwner, IPropertiesOwner {

		/// <summary>
		/// Indexed by digit value 0 to 9. A digit whose index is past the end, or whose entry is
		/// null, is left out of the display instead of failing.
		/// </summary>
		[SerializeField] private Sprite[] m_digit_list;
		[SerializeField] private Sprite m_sprite_negative;
		[SerializeField] private Sprite m_sprite_positive;
		[SerializeField] private int m_value;

		#region Resource
		/// <summary>
		/// Filled by ClearResource and read by LoadResource; its length sets the length of the
		/// rebuilt m_digit_list.
		/// </summary>
		[SerializeField, HideInInspector] private string[] m_digit_id_list;
		[SerializeField, HideInInspector] private string m_sprite_id_negative;
		[SerializeField, HideInInspector] private string m_sprite_id_positive;
		#endregion Resource

		public int Value {
			get { return m_value; }
			set {
				// Only a changed value rebuilds the children, so assigning the same number again
				// does no work.
				if ( m_value != value ) {
					m_value = value;
					UpdateUI();
				}
			}
		}

		private void UpdateUI() {

			var item_info_list = GetItemList();

			int item_info_num = item_info_list.Count;
			var trans = transform;
			for ( int i = 0; i < item_info_num; ++i ) {
				var info = item_info_list[i];

				Transform child;
				// Children are matched to items by index, so existing children are reused in order
				// and only the shortfall is created.
				if ( i < trans.childCount ) {
					child = trans.GetChild( i );
				} else {
					// New children get a RectTransform so they lay out under the UI parent;
					// passing false to SetParent keeps their local values instead of their world
					// position.
					child = new GameObject().AddComponent<RectTransform>();
					child.SetParent( trans, false );
				}

				var obj = child.gameObject;

				var img = child.GetComponent<Image>();
				// An Image is added only when the child lacks one, and IsSpriteOverride is set
				// only on these newly added images.
				if ( img == null ) {
					img = obj.AddComponent<Image>();
					img.IsSpriteOverride = true;
				}
				obj.SetActive( true );

				string name = "item_" + info.name;
				// The object is renamed only on a change. For example, a child showing 7 is named
				// item_7, and a sign child is named item_+ or item_-.
				if ( obj.name != name ) {
					obj.name = name;
				}
				img.sprite = info.sprite;
			}

			//	余っている分は非表示に
			for ( int i = item_info_num; i < trans.childCount; ++i ) {
				// Leftover children from a longer earlier value are hidden, not destroyed, so they
				// can be reused when the number grows again.
				var child = trans.GetChild( i );
				child.gameObject.SetActive( false );
			}
		}

		class ItemInfo {
			public Sprite sprite;
			public string name;
		}

		/// <summary>
		/// 現在の値から、表示するSpriteリストを見つける
		/// </summary>
		
		private List<ItemInfo> GetItemList() {

			var ret = new List<ItemInfo>();
			int work_val = m_value;

			Sprite sign_sprite = null;
			string sign_name = null;
			// Zero gets no sign. A positive value gets the plus sprite, and a negative value is
			// made positive and gets the minus sprite.
			if ( work_val > 0 ) {
				sign_sprite = m_sprite_positive;
				sign_name = "+";
			} else if ( work_val < 0 ) {
				work_val = -work_val;
				sign_sprite = m_sprite_negative;
				sign_name = "-";
			}

			// The do-while makes 0 still yield one digit. Digits come out least significant first:
			// -305 gives 5, 0, 3 and then the sign, and the Reverse at the end turns this into -,
			// 3, 0, 5.
			do {
				int digit_num = work_val % 10;
				work_val /= 10;
				if ( digit_num >= m_digit_list.Length ) {
					continue;
				}

				var digit_sprite = m_digit_list[digit_num];
				if ( digit_sprite == null ) {
					continue;
				}

				ret.Add( new ItemInfo() { sprite = digit_sprite, name = digit_num.ToString() } );
			} while ( work_val > 0 );

			// A null sign sprite, or a value of zero, means no sign item is added.
			if ( sign_sprite != null ) {
				ret.Add( new ItemInfo() { sprite = sign_sprite, name = sign_name } );
			}

			ret.Reverse();

			return ret;
		}

		/// <summary>
		/// Records an id for every digit slot, null entries included, so LoadResource rebuilds an
		/// array of the same length. The sprites are nulled only when the saver asks for clearing.
		/// </summary>
		public void ClearResource( IResourceSaver saver ) {
			int digit_num = m_digit_list.Length;
			m_digit_id_list = new string[digit_num];
			for ( int i = 0; i < digit_num; ++i ) {
				m_digit_id_list[i] = saver.SpriteToId( m_digit_list[i] );
			}
			m_sprite_id_negative = saver.SpriteToId( m_sprite_negative );
			m_sprite_id_positive = saver.SpriteToId( m_sprite_positive );

			if ( saver.IsDoClear ) {
				m_digit_list = null;
				m_sprite_negative = null;
				m_sprite_positive = null;
			}
		}
		/// <summary>
		/// Needs the id fields that ClearResource filled; it restores the sprites but does not
		/// refresh the display.
		/// </summary>
		public void LoadResource( IResourceLoader loader ) {
			int digit_num = m_digit_id_list.Length;
			m_digit_list = new Sprite[digit_num];
			for ( int i = 0; i < digit_num; ++i ) {
				m_digit_list[i] = loader.SpriteFromId( this, m_digit_id_list[i] );
			}
			m_sprite_negative = loader.SpriteFromId( this, m_sprite_id_negative );
			m_sprite_positive = loader.SpriteFromId( this, m_sprite_id_positive );
		}

		public void SaveProperties( Dictionary<string, object> ht )
		{
			ht.Add( "value", m_value );
		}
		public void LoadProperties( Dictionary<string, object> ht )
		{
			// Unlike the Value setter, this rebuilds even when the value is unchanged. The cast
			// requires the stored object to be a boxed int.
			m_value = (int)ht[ "value" ];
			UpdateUI();
		}
	}
}
