// A small replacement for NGUI (not NGUI itself): the controls, tweens and helpers whose members
// UIManager calls, and only those.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour {
	public enum State { Normal, Hover, Pressed }
	
	public Color defaultColor;
	public Color disabledColor;
	public Color hover;
	public Color pressed;
	
	// Tints the item's widget with the state's colour.
	public virtual void SetState(State state, bool instant) {
		GetComponent<UIWidget>().color = state == State.Hover ? hover : state == State.Pressed ? pressed : defaultColor;
	}
}

public class UIButton : UIButtonColor {
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	
	// Also shows the state's image on the item's sprite.
	public override void SetState(State state, bool instant) {
		base.SetState(state, instant);
		GetComponent<UISprite>().spriteName = state == State.Hover ? hoverSprite : state == State.Pressed ? pressedSprite : normalSprite;
	}
}

public class UIToggle : MonoBehaviour {
	private static readonly List<UIToggle> toggles = new List<UIToggle>();
	
	public UIWidget activeSprite;
	public int group;
	
	public bool value { get; private set; }
	
	private void Awake() {
		toggles.Add(this);
	}
	
	// Shows or hides the active sprite; switching one on switches the others of its group off.
	public void Set(bool state) {
		value = state;
		activeSprite.alpha = state ? 1f : 0f;
		if (state && group != 0) {
			foreach (UIToggle toggle in toggles) {
				if (toggle != this && toggle.group == group)
					toggle.Set(false);
			}
		}
	}
}

public class UISpriteAnimation : MonoBehaviour {
	public string namePrefix;
	public bool loop = true;
	
	public void Pause() {
		enabled = false;
	}
}

public class UIProgressBar : MonoBehaviour {
	public enum FillDirection { LeftToRight, RightToLeft, TopToBottom, BottomToTop }
	
	public float value;
	public UIWidget foregroundWidget;
	public UIWidget backgroundWidget;
	public Transform thumb;
	public FillDirection fillDirection;
}

public class UISlider : UIProgressBar { }

public class UITweener : MonoBehaviour {
	public enum Style { Once, Loop, PingPong }
	
	public float delay;
	public float duration = 1f;
	public Style style;
	
	// Nothing plays tweens here, so there is no elapsed time to rewind.
	public void ResetToBeginning() { }
}

public class TweenPosition : UITweener {
	public Vector3 from;
	public Vector3 to;
}

public class TweenScale : UITweener {
	public Vector3 from;
	public Vector3 to;
}

public class TweenRotation : UITweener {
	public Vector3 from;
	public Vector3 to;
}

public class TweenColor : UITweener {
	public Color from;
	public Color to;
}

public static class NGUITools {
	// A root object holding the panel that the UI is built under.
	public static UIPanel CreateUI(bool advanced3D) {
		return new GameObject("UI Root") { layer = 5 }.AddComponent<UIPanel>();
	}
	
	public static void SetActive(GameObject go, bool state) {
		go.SetActive(state);
	}
	
	public static bool GetActive(GameObject go) {
		return go && go.activeInHierarchy;
	}
	
	public static BoxCollider AddWidgetCollider(GameObject go) {
		return go.AddComponent<BoxCollider>();
	}
}

public static class NGUIMath {
	// A 0..1 rect to whole pixels; with fromTop, y counts from the top.
	public static Rect ConvertToPixels(Rect rect, int width, int height, bool fromTop) {
		float y = fromTop ? 1f - rect.y - rect.height : rect.y;
		return new Rect(Mathf.RoundToInt(rect.x * width), Mathf.RoundToInt(y * height), Mathf.RoundToInt(rect.width * width), Mathf.RoundToInt(rect.height * height));
	}
}

public static class NGUIText {
	// Eight hex digits, RRGGBBAA, from offset.
	public static Color ParseColor32(string text, int offset) {
		float Channel(int i) => Convert.ToByte(text.Substring(offset + i * 2, 2), 16) / 255f;
		return new Color(Channel(0), Channel(1), Channel(2), Channel(3));
	}
}
