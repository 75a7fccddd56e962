/*
 * Draws a text string as a list of sprites. It asks a shared static IArtTextManager for sprites
 * that match a format and the text, then hands them to the SpriteList component on the same
 * object. Changes to the text, enabling and loaded properties only set a dirty flag; the lookup
 * happens in the next Update, so several changes in one frame cause a single lookup.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {

	public interface IArtTextManager {
		List<Sprite> GetSpriteList( string spr_id_fmt, string text );
	}

	[AddComponentMenu("UI/Extend/ArtText")]
	[RequireComponent( typeof( SpriteList ) )]
	[ExecuteInEditMode]
	public class ArtText : UIBehaviour, IPropertiesOwner, ITextOwner {
		/// <summary>
		/// Static and shared by every instance. It must be assigned before any dirty ArtText
		/// updates, because Update calls it directly.
		/// </summary>
		public static IArtTextManager manager;


		[SerializeField] private string m_text;
		/// <summary>
		/// Passed unchanged to the manager together with the text; filling in the placeholder is
		/// left to the manager.
		/// </summary>
		[SerializeField] private string m_format = "img_cz_{0}";
		private bool _dirty;
		private SpriteList _sp_list;
		
		public string text {
			get { return m_text; }
			set {
				// The setter stores null as empty, so the text is non-null after any assignment
				// through it.
				if ( value == null ) {
					value = string.Empty;
				}
				if ( m_text != value ) {
					m_text = value;
					_dirty = true;
				}
			}
		}

		protected override void OnEnable() {
			base.OnEnable();
			_dirty = true;
		}

		private void Update() {
			if ( _dirty ) {
				_dirty = false;
				if ( _sp_list == null ) {
					_sp_list = GetComponent<SpriteList>();
				}
				// Each rebuild replaces the SpriteList's whole contents with the list the manager
				// returns.
				var sp_list = manager.GetSpriteList( m_format, m_text );
				_sp_list.SetSpriteList( sp_list );
			}
		}

		public void SaveProperties( Dictionary<string, object> ht )
		{
			ht.Add( "format", m_format );
			ht.Add( "text", m_text );
		}
		public void LoadProperties( Dictionary<string, object> ht )
		{
			m_format = (string)ht[ "format" ];
			m_text = (string)ht[ "text" ];
			_dirty = true;
		}
	}
}
