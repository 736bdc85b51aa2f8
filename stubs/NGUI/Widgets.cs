// A small replacement for NGUI (not NGUI itself): the widgets, sprites, atlases, labels and panels
// whose members UIManager calls, and only those.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public enum Pivot { Top, TopLeft, TopRight, Bottom }
	
	public int depth;
	public Color color = Color.white;
	public int width;
	public int height;
	public Pivot pivot;
	
	public float alpha {
		get { return color.a; }
		set { color.a = value; }
	}
}

public class UIBasicSprite : UIWidget {
	public enum Type { Simple, Filled }
	
	public enum FillDirection { Horizontal, Vertical }
	
	public Type type;
	public FillDirection fillDirection;
}

public class UISprite : UIBasicSprite {
	public UIAtlas atlas;
	public string spriteName;
	
	public Texture mainTexture { get { return atlas.spriteMaterial.mainTexture; } }
	
	// The atlas's sprite data of this sprite's name, or null.
	public UISpriteData GetAtlasSprite() {
		return atlas != null ? atlas.spriteList.Find(sprite => sprite.name == spriteName) : null;
	}
	
	// Sizes the widget to its sprite in the atlas.
	public void MakePixelPerfect() {
		UISpriteData sprite = GetAtlasSprite();
		if (sprite != null) {
			width = sprite.width;
			height = sprite.height;
		}
	}
}

public class UIAtlas : MonoBehaviour {
	public List<UISpriteData> spriteList = new List<UISpriteData>();
	public Material spriteMaterial;
}

// A sprite's place in its atlas texture, in pixels, y counted from the top.
public class UISpriteData {
	public string name;
	public int x;
	public int y;
	public int width;
	public int height;
}

public class UILabel : UIWidget {
	public enum Overflow { ResizeFreely, ResizeHeight, ClampContent }
	
	public enum Effect { None, Shadow, Outline }
	
	public enum Crispness { Always }
	
	public string text;
	public int fontSize;
	public Font trueTypeFont;
	public Overflow overflowMethod;
	public Effect effectStyle;
	public Crispness keepCrispWhenShrunk;
	public bool applyGradient;
	public int maxLineCount;
}

public class UITextList : MonoBehaviour {
	public enum Style { Chat }
	
	public UILabel textLabel;
	public Style style;
}

public class UIInput : MonoBehaviour {
	public enum InputType { Standard, Password }
	
	public enum Validation { None, Alphanumeric, Float, Integer, Name, Username }
	
	public UILabel label;
	// The typed text.
	public string value = string.Empty;
	// Whether the input has the focus and shows its caret.
	public bool isSelected;
	public InputType inputType;
	public Validation validation;
	public int characterLimit;
	public string savedAs;
	public Color activeTextColor;
	public Color caretColor;
}

public class UIDrawCall {
	public enum Clipping { None, SoftClip }
}

public class UIPanel : MonoBehaviour {
	public int depth;
	public UIDrawCall.Clipping clipping;
	public Vector4 baseClipRegion;
}

public class UIScrollView : MonoBehaviour { }

public class UIGrid : MonoBehaviour {
	public float cellWidth;
	public float cellHeight;
	public int maxPerLine;
	public bool hideInactive;
	
	// Nothing is drawn or scrolled here, so there are no panel bounds to keep the grid within.
	public void ConstrainWithinPanel() { }
}
