using UnityEngine;

/// <summary>
/// Switches a toggle item's "on" image, the sprite named "&lt;item name&gt;_on" that UIManager keeps
/// nearly invisible: a click shows it, the next click hides it again.
/// </summary>
public class UIToggleItem : MonoBehaviour {
	private bool on;
	
	// NGUI sends OnClick to the components of the clicked object.
	public void OnClick() {
		on = !on;
		UIManager.GetObject(gameObject.name + "_on").GetComponent<UISprite>().alpha = on ? 1f : 0.001f;
	}
}
