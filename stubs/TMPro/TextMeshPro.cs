// Stand-in for TextMesh Pro (TMPro): the UI and world text components, keeping their text and colour.
namespace TMPro {
	public abstract class TMP_Text : UnityEngine.UI.Graphic {
		public string text;
		public float alpha { get => color.a; set => color.a = value; }
		public void SetText(string sourceText) => text = sourceText;
	}

	public class TextMeshProUGUI : TMP_Text { }

	public class TextMeshPro : TMP_Text { }
}
