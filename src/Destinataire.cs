using UnityEngine;

// One recipient proposed by the auto-completion of WriteMailCat; a click selects it.
public class Destinataire : MonoBehaviour {
	public int id;
	public UILabel labelUser;

	private Color _normalColor = Color.white;
	private static readonly Color SelectedColor = new Color(0.2f, 0.6f, 1f);

	public void SetText(string text) {
		labelUser.text = text;
		_normalColor = labelUser.color;
	}

	public void RestoreColor() {
		labelUser.color = _normalColor;
	}

	private void OnClick() {
		labelUser.color = SelectedColor;
		WriteMailCat.SelectDestinataire(this);
	}
}
