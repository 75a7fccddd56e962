/*
 * Holds two settings for a Text: whether alignment changes automatically, and whether Arabic text
 * is mirrored right to left. It registers itself with the Text on enable through
 * SetArabicModifier. Its vertex hook is empty, so it moves no vertices itself.
 */
namespace UnityEngine.UI {

	[AddComponentMenu("UI/Layout/Text Arabic Modifier")]
	[RequireComponent(typeof(Text))]
	public class TextArabicModifier : BaseVertexEffect {
		Text _text;

		[SerializeField] private bool m_autoChangeAlignment = true;
		[SerializeField] private bool m_IsRTL = true;

		public bool AutoChangeAlignment {
			get {
				return m_autoChangeAlignment;
			}
		}

		//	アラビア文字を鏡文字にする場合 true
		public bool IsRTL {
			get {
				return m_IsRTL;
			}
		}

		protected override void OnEnable() {
			base.OnEnable();
			_text = GetComponent<Text>();
			_text.SetArabicModifier( this );
		}

		public override int order {
			get { return -1; }
		}

		public override void ModifyVertices( VertexBuff verts ) {
		}
	}
}
