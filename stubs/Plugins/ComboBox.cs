// Stand-in for the ComboBox UI plugin: items with captions and a selected index, shown in the object's Text.
using UnityEngine;

public class ComboBox : MonoBehaviour {
	public ComboBoxItem[] Items;
	public int SelectedIndex;

	void Update() {
		var label = GetComponent<UnityEngine.UI.Text>();
		if (label != null && Items != null && SelectedIndex >= 0 && SelectedIndex < Items.Length)
			label.text = Items[SelectedIndex].Caption;
	}
}

public class ComboBoxItem {
	public string Caption;
}
