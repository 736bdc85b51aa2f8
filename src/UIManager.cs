/*
 * Builds an NGUI interface at runtime from an XML description. LoadUI deserializes the XML into
 * the nested UIRoot, UIItem, UIGridItem, UIPopupItem, UITweenItem and UILabelItem classes. It then
 * walks the tree twice: first to load every loose image under the current theme into one packed
 * atlas, then to create GameObjects with sprites, buttons, toggles, bars, sliders, labels, inputs
 * and tweens. Each created object is appended to the static uiObjects list, and the name-based
 * helpers search that list to read or change text, progress, toggles, active state and position.
 * The theme is read while LoadUI runs, so SetTheme has to come first for it to apply.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using Enigma.CoreSystems;

/// <summary>
/// Apart from theme, all state is static; the static code reaches theme through Instance, so that
/// must be available before SetTheme, GetTheme or LoadUI run.
/// </summary>
public class UIManager : Manageable<UIManager> {
	/// <summary>
	/// Runtime atlas built from the loose images; CreateItem assigns it to every sprite whose item
	/// has no Atlas attribute.
	/// </summary>
	public static UIAtlas atlas;
	/// <summary>
	/// Sheet that holds all packed images; its width and height are read back after packing to turn
	/// the normalized rects into pixels.
	/// </summary>
	public static Texture2D packedTexture;
	/// <summary>
	/// Normalized rectangles from PackTextures, one per entry of the texture list and in the same
	/// order, so index i pairs a rect with textureList[i].
	/// </summary>
	public static Rect[] rects;
	public static List<UISpriteData> sprites;
	/// <summary>
	/// Last deserialized tree; CreateItem reads ui.font for every label, so it must be set before
	/// any item is built.
	/// </summary>
	public static UIRoot ui;
	/// <summary>
	/// Every GameObject made by LoadUI, in creation order; lookups return the first match, so
	/// duplicate names resolve to the earliest object. Each LoadUI replaces the list, so objects
	/// from an earlier load are no longer found by name.
	/// </summary>
	public static List<GameObject> uiObjects;
	/// <summary>
	/// Subfolder under Resources/Images used for loose images, prebuilt atlases and the label font.
	/// </summary>
	private string theme = string.Empty;
	
	/// <summary>
	/// Root element; the four lists hold top-level widgets that are created directly under the NGUI
	/// root panel, in the order sprites, buttons, grids, popups.
	/// </summary>
	[XmlRoot("UIRoot")]
	public class UIRoot {
		[XmlAttribute("font")]
		public string font = "default";
		
		[XmlArray("Sprites"), XmlArrayItem("Item")]
		public List<UIItem> Sprites = new List<UIItem>();
		
		[XmlArray("Buttons"), XmlArrayItem("Item")]
		public List<UIItem> Buttons = new List<UIItem>();
		
		[XmlArray("Grids"), XmlArrayItem("Grid")]
		public List<UIGridItem> Grids = new List<UIGridItem>();
		
		[XmlArray("Popups"), XmlArrayItem("Popup")]
		public List<UIPopupItem> Popups = new List<UIPopupItem>();
	}
    
    /// <summary>
    /// One widget; Type picks the components CreateItem adds. Fields without an Xml attribute
    /// marker, such as image and active, are read by XmlSerializer as child elements rather than
    /// attributes.
    /// </summary>
    public class UIItem {
		[XmlAttribute("name")]
		public string Name = "Sprite";
		
		[XmlAttribute("type")]
		public string Type;
		
		/// <summary>
		/// When non-empty, the item's sprites come from a prebuilt UIAtlas at
		/// Images/&lt;theme&gt;/Atlas/&lt;Atlas&gt;, and its own images are not loaded into the
		/// runtime atlas.
		/// </summary>
		[XmlAttribute("atlas")]
		public string Atlas = string.Empty;
		
		/// <summary>
		/// Sprite name prefix used only by the animation type.
		/// </summary>
		[XmlAttribute("prefix")]
		public string Prefix = string.Empty;
		
		[XmlAttribute("x")]
		public float x;
		
		[XmlAttribute("y")]
		public float y;
		
		/// <summary>
		/// Widget depth; progress and slider place the fill at Depth+1 and the thumb at Depth+2 so
		/// they draw above the background.
		/// </summary>
		[XmlAttribute("depth")]
		public int Depth;
		
		[XmlAttribute("group")]
		public int Group;
		
		/// <summary>
		/// When above zero, ItemLoop adds Quantity-1 copies after the first, so Quantity 3 with
		/// name "slot_0" yields slot_0, slot_1 and slot_2.
		/// </summary>
		[XmlAttribute("quantity")]
		public int Quantity;
		
		/// <summary>
		/// Matched against four exact strings; any other value leaves the component's own default
		/// direction.
		/// </summary>
		[XmlAttribute("direction")]
		public string direction = "LeftToRight";
		
		[XmlAttribute("loop")]
		public bool loop;
		
		/// <summary>
		/// Read only for the panel type, where they set the clip region size.
		/// </summary>
		[XmlAttribute("width")]
		public float width;
		
		[XmlAttribute("height")]
		public float height;
		
		/// <summary>
		/// Normal sprite name, which is also the file name loaded from Images/&lt;theme&gt;/ into
		/// the runtime atlas.
		/// </summary>
		public string image;
		
		/// <summary>
		/// Hover sprite for buttons; progress and slider use it as the fill sprite.
		/// </summary>
		public string hover_image;
		
		/// <summary>
		/// Pressed sprite for buttons; progress and slider use it as the thumb sprite.
		/// </summary>
		public string press_image;
		
		/// <summary>
		/// Sprite for a toggle's "_on" object and for a checkbox's mark.
		/// </summary>
		public string toggle_image;
		
		[XmlElement("Tween")]
		public UITweenItem tweener;
		
		[XmlArray("Labels"), XmlArrayItem("Label")]
		public List<UILabelItem> Labels = new List<UILabelItem>();
		
		/// <summary>
		/// Items listed under Hidden are built as children of this item and forced inactive by
		/// CreateItem.
		/// </summary>
		[XmlArray("Hidden"), XmlArrayItem("Item")]
		public List<UIItem> Items = new List<UIItem>();
		
		/// <summary>
		/// Children built under this item that keep their own active setting.
		/// </summary>
		[XmlArray("Child"), XmlArrayItem("Item")]
		public List<UIItem> ChildItems = new List<UIItem>();
		
		/// <summary>
		/// Read as an element; false makes CreateItem deactivate the object after it and its
		/// children are built.
		/// </summary>
		public bool active = true;
	}
	
	/// <summary>
	/// Becomes a UIGrid: width and height are the cell size and limit is maxPerLine.
	/// </summary>
	public class UIGridItem {
		[XmlAttribute("name")]
		public string Name = "Grid";
		
		[XmlAttribute("x")]
		public float x;
		
		[XmlAttribute("y")]
		public float y;
		
		[XmlAttribute("width")]
		public float width;
		
		[XmlAttribute("height")]
		public float height;
		
		[XmlAttribute("limit")]
		public int limit;
		
		[XmlElement("Tween")]
		public UITweenItem tweener;
		
		[XmlArray("Items"), XmlArrayItem("Item")]
		public List<UIItem> Items = new List<UIItem>();
	}
	
	/// <summary>
	/// Becomes its own UIPanel with a UIScrollView so it has its own depth (default 500) and
	/// optional clipping.
	/// </summary>
	public class UIPopupItem {
		[XmlAttribute("name")]
		public string Name = "Popup";
		
		[XmlAttribute("depth")]
		public int Depth = 500;
		
		[XmlAttribute("x")]
		public float x;
		
		[XmlAttribute("y")]
		public float y;
		
		[XmlAttribute("clip_x")]
		public float clip_x;
		
		[XmlAttribute("clip_y")]
		public float clip_y;
		
		[XmlAttribute("clip_w")]
		public float clip_w;
		
		[XmlAttribute("clip_h")]
		public float clip_h;
		
		[XmlElement("Tween")]
		public UITweenItem tweener;
		
		[XmlArray("Items"), XmlArrayItem("Item")]
		public List<UIItem> Items = new List<UIItem>();
		
		[XmlArray("Grids"), XmlArrayItem("Grid")]
		public List<UIGridItem> Grids = new List<UIGridItem>();
	}
	
	/// <summary>
	/// type selects position, scale, color or rotation. style "loop", "pingpong" or "once" picks
	/// the tween style, and any other value keeps the tweener's default.
	/// </summary>
	public class UITweenItem {
		[XmlAttribute("from_x")]
		public float from_x;
		
		[XmlAttribute("from_y")]
		public float from_y;
		
		[XmlAttribute("to_x")]
		public float to_x;
		
		[XmlAttribute("to_y")]
		public float to_y;
		
		/// <summary>
		/// Hex strings parsed by NGUIText.ParseColor32 from offset 0, used only by the color type.
		/// </summary>
		[XmlAttribute("from_color")]
		public string from_color;
		
		[XmlAttribute("to_color")]
		public string to_color;
		
		[XmlAttribute("delay")]
		public float delay;
		
		[XmlAttribute("type")]
		public string type = string.Empty;
		
		[XmlAttribute("duration")]
		public float duration = 1.0f;
		
		[XmlAttribute("style")]
		public string style = string.Empty;
	}
	
	/// <summary>
	/// Align maps to a pivot, width above zero fixes the label width with height growing, type
	/// "chat" adds a UITextList, and type, filter and limit configure the UIInput when the owning
	/// item is an input.
	/// </summary>
	public class UILabelItem {
		[XmlAttribute("name")]
		public string Name = "Label";
		
		[XmlAttribute("align")]
		public string Align = "center";
		
		[XmlAttribute("x")]
		public float x;
		
		[XmlAttribute("y")]
		public float y;
		
		[XmlAttribute("depth")]
		public int Depth;
		
		[XmlAttribute("size")]
		public int Size = 12;
		
		[XmlAttribute("color")]
		public string color = "000000FF";
		
		[XmlAttribute("width")]
		public int width;

		[XmlAttribute("height")]
		public int height;
		
		[XmlAttribute("type")]
		public string type = string.Empty;
		
		[XmlAttribute("filter")]
		public string filter = string.Empty;
		
		[XmlAttribute("limit")]
		public int limit = 0;
		
		[XmlAttribute("lines")]
		public int lines = 0;
		
		[XmlAttribute("effect")]
		public string effect = string.Empty;
		
		/// <summary>
		/// Read as an element and must be present, because CreateItem calls Replace on it without a
		/// null check.
		/// </summary>
		public string text;
		
		[XmlElement("Tween")]
		public UITweenItem tweener;
	}

	//-----------------------------
	//---------- Manager ----------
	//-----------------------------
	protected override void Start() {
		// Only defers to the base; nothing is built until LoadUI is called.
		base.Start();
	}
	
	/// <summary>
	/// Collects all loose images first because CreateItem assigns the static atlas, which
	/// CreateAtlas only builds from that full list. Creation then follows the XML order.
	/// </summary>
	public static void LoadUI(string xml) {
		// All top-level sprites, buttons, grids and popups hang under the panel of this new 2D UI
		// root.
		UIPanel parent = NGUITools.CreateUI(false);
		XmlSerializer serializer = new XmlSerializer(typeof(UIRoot));
		XmlTextReader reader = new XmlTextReader(new System.IO.StringReader(xml));
		// With no resolver, the reader does not fetch external resources that the XML refers to.
		reader.XmlResolver = null;
		ui = serializer.Deserialize(reader) as UIRoot;
		
		List<Texture2D> textures = new List<Texture2D>();
		uiObjects = new List<GameObject>();
		
		//Prepare all of the atlas textures
		foreach (UIItem item in ui.Sprites)
			AddImages(item, textures);
		
		foreach (UIItem item in ui.Buttons)
			AddImages(item, textures);
		
		// Grid items, popup items and popup grid items are scanned too, so every loose image ends
		// up in the single runtime atlas.
		foreach (UIGridItem grid in ui.Grids)
			foreach (UIItem item in grid.Items)
				AddImages(item, textures);
		
		foreach (UIPopupItem popup in ui.Popups) {
			foreach (UIItem item in popup.Items)
				AddImages(item, textures);
			
			foreach (UIGridItem grid in popup.Grids)
				foreach (UIItem item in grid.Items)
					AddImages(item, textures);
		}
		
		// Must run after every AddImages call and before any CreateItem call.
		CreateAtlas(textures);
		
		//Create UI Objects
		foreach (UIItem item in ui.Sprites) {
			CreateItem(item, parent);
			// The first CreateItem uses the item's own name; ItemLoop adds the numbered copies.
			if (item.Quantity > 0)
				ItemLoop(item, parent);
		}
		foreach (UIItem item in ui.Buttons) {
			CreateItem(item, parent);
			if (item.Quantity > 0)
				ItemLoop(item, parent);
		}
		// Items are created under the root panel and then reparented to the grid through
		// CreateItem's parent argument.
		foreach (UIGridItem grid in ui.Grids) {
			GameObject gridObject = new GameObject(grid.Name);
			// 5 is Unity's built-in UI layer, which every object here uses.
			gridObject.layer = 5;
			gridObject.AddComponent<UIGrid>();
			gridObject.transform.parent = parent.gameObject.transform;
			gridObject.transform.localPosition = new Vector2(grid.x, grid.y);
			gridObject.GetComponent<UIGrid>().cellWidth = grid.width;
			gridObject.GetComponent<UIGrid>().cellHeight = grid.height;
			gridObject.GetComponent<UIGrid>().maxPerLine = grid.limit;
			// Inactive children take no cell, so items hidden with SetActive collapse out of the
			// layout.
			gridObject.GetComponent<UIGrid>().hideInactive = true;
			
			foreach (UIItem item in grid.Items) {
				CreateItem(item, parent, gridObject);
				if (item.Quantity > 0)
					ItemLoop(item, parent, gridObject);
			}

			uiObjects.Add(gridObject);
		}
		
		// Each popup gets its own UIPanel so its depth and clipping are separate from the root
		// panel.
		foreach (UIPopupItem popup in ui.Popups) {
			GameObject panel = new GameObject(popup.Name);
			panel.layer = 5;
			panel.transform.parent = parent.gameObject.transform;
			panel.transform.localPosition = new Vector2(popup.x, popup.y);
			panel.AddComponent<UIPanel>();
			panel.AddComponent<UIScrollView>();
			panel.GetComponent<UIPanel>().depth = popup.Depth;
			
			// Clipping turns on if either size is positive, so clip_w 300 with clip_h 0 still
			// enables it.
			if (popup.clip_w > 0 || popup.clip_h > 0) {
				panel.GetComponent<UIPanel>().clipping = UIDrawCall.Clipping.SoftClip;
				panel.GetComponent<UIPanel>().baseClipRegion = new Vector4(popup.clip_x, popup.clip_y, popup.clip_w, popup.clip_h);
			}
			
			foreach (UIItem item in popup.Items) {
				CreateItem(item, parent, panel);
				if (item.Quantity > 0)
					ItemLoop(item, parent, panel);
			}
			
			foreach (UIGridItem grid in popup.Grids) {
				GameObject gridObject = new GameObject(grid.Name);
				gridObject.layer = 5;
				gridObject.AddComponent<UIGrid>();
				// Popup grids are parented to the popup panel, not the root, so they move and clip
				// with it. Unlike top-level grids, hideInactive is not set here.
				gridObject.transform.parent = panel.gameObject.transform;
				gridObject.transform.localPosition = new Vector2(grid.x, grid.y);
				gridObject.GetComponent<UIGrid>().cellWidth = grid.width;
				gridObject.GetComponent<UIGrid>().cellHeight = grid.height;
				gridObject.GetComponent<UIGrid>().maxPerLine = grid.limit;
				gridObject.GetComponent<UIGrid>().ConstrainWithinPanel();
				
				foreach (UIItem item in grid.Items) {
					CreateItem(item, parent, gridObject);
					if (item.Quantity > 0)
						ItemLoop(item, parent, gridObject);
				}
				
				uiObjects.Add(gridObject);
			}

			// The panel is registered after its contents, and its tween is added last so the tween
			// targets the finished panel.
			uiObjects.Add(panel);
			AddTween(popup.tweener, panel);
		}
	}

	/// <summary>
	/// Linear search by name that returns the first match or null; helpers that chain GetComponent
	/// onto its result throw for unknown names.
	/// </summary>
	public static GameObject GetObject(string name) {
		foreach (GameObject obj in uiObjects) {
			if (obj != null && obj.name == name)
				return obj;
		}
		return null;
	}
	
	/// <summary>
	/// Unlike the other setters, this updates every object with the name rather than stopping at
	/// the first. Each match needs a UILabel.
	/// </summary>
	public static void SetText(string name, string text) {
		foreach (GameObject obj in uiObjects) {
			if (obj != null && obj.name == name)
				obj.GetComponent<UILabel>().text = text;
		}
	}

	/// <summary>
	/// FindChild searches only direct children; labels are parented straight to their item, so this
	/// reaches the item's own labels.
	/// </summary>
	public static void SetTextOnObject(string itemName, string labelName, string text) {
		GameObject obj = GetObject(itemName).transform.FindChild(labelName).gameObject;
		obj.GetComponent<UILabel>().text = text;
	}
	
	/// <summary>
	/// Returns an empty string both for an unknown name and as the fallback.
	/// </summary>
	public static string GetText(string name) {
		foreach (GameObject obj in uiObjects) {
			if (obj != null && obj.name == name)
				return obj.GetComponent<UILabel>().text;
		}
		return string.Empty;
	}
	
	/// <summary>
	/// UIInput sits on the item's object, not on its label, so pass the input item's name.
	/// </summary>
	public static string GetInputText(string name) {
		foreach (GameObject obj in uiObjects) {
			if (obj != null && obj.name == name)
				return obj.GetComponent<UIInput>().value;
		}
		return string.Empty;
	}

	/// <summary>
	/// Setting isSelected gives the input focus and shows its caret.
	/// </summary>
	public static void EnableCursor(string objName){
		GetObject(objName).GetComponent<UIInput>().isSelected = true;
	}

	public static void DisableCursor(string objName){
		GetObject(objName).GetComponent<UIInput>().isSelected = false;
	}

	public static bool IsCursorEnabled(string objName){
		return GetObject(objName).GetComponent<UIInput>().isSelected;
	}

	/// <summary>
	/// Float division, so value 30 with max 120 gives 0.25; max 0 yields infinity or NaN instead of
	/// throwing.
	/// </summary>
	public static void SetProgress(string name, float value, float max) {
		foreach (GameObject obj in uiObjects) {
			if (obj != null && obj.name == name) {
				obj.GetComponent<UIProgressBar>().value = (value/max);
				break;
			}
		
		}
	}
	
	/// <summary>
	/// NGUITools.SetActive changes the first match only.
	/// </summary>
	public static void SetActive(string name, bool active) {
		foreach (GameObject obj in uiObjects) {
			if (obj != null && obj.name == name) {
				NGUITools.SetActive(obj, active);
				break;
			}
		}
	}
	
	/// <summary>
	/// Returns false both for an inactive object and for an unknown name.
	/// </summary>
	public static bool GetActive(string name) {
		foreach (GameObject obj in uiObjects) {
			if (obj != null && obj.name == name) {
				return NGUITools.GetActive(obj);
			}
		}
		return false;
	}
	
	/// <summary>
	/// Affects only loads and lookups that run after it; objects already built keep their images.
	/// </summary>
	public static void SetTheme(string val) {
		Instance.theme = val;
	}
	
	public static string GetTheme() {
		return Instance.theme;
	}
	
	/// <summary>
	/// Uses UIToggle.Set, so the object must be a checkbox item.
	/// </summary>
	public static void SetCheckbox(string name, bool value) {
		foreach (GameObject obj in uiObjects) {
			if (obj != null && obj.name == name) {
				obj.GetComponent<UIToggle>().Set(value);
				break;
			}
		}
	}
	
	public static void SetPosition(GameObject obj, Vector2 pos) {
		obj.transform.localPosition = pos;
	}
	
	/// <summary>
	/// Moves relatively from the current local position; at (0,100), MovePopup(name, 0, -50) tweens
	/// to (0,50). A TweenPosition exists only if the popup's Tween type was "position".
	/// ResetToBeginning followed by enabling replays it.
	/// </summary>
	public static void MovePopup(string name, float x, float y) {
		GameObject obj = GetObject(name);
		obj.GetComponent<TweenPosition>().from = new Vector2(obj.transform.localPosition.x, obj.transform.localPosition.y);
		obj.GetComponent<TweenPosition>().to = new Vector2(obj.transform.localPosition.x + x, obj.transform.localPosition.y + y);
		obj.GetComponent<TweenPosition>().ResetToBeginning();
		obj.GetComponent<TweenPosition>().enabled = true;
	}
	
	/// <summary>
	/// Fills the static atlas fields. Sprite names equal the texture names set by LoadImage, which
	/// are the image names from the XML, so spriteName lookups match.
	/// </summary>
	private static void CreateAtlas(List<Texture2D> textureList) {
		atlas = new GameObject("UIAtlas") { layer = 5 }.AddComponent<UIAtlas>();
		sprites = new List<UISpriteData>();
		
		packedTexture = new Texture2D(2048, 2048);
		// Packs with 1 pixel of padding; the returned rects are normalized to the final sheet
		// size.
		rects = packedTexture.PackTextures(textureList.ToArray(), 1);
		
		sprites.Clear();
		atlas.spriteList.Clear();
		
		Material material = new Material(Shader.Find("Unlit/Transparent Colored"));
		material.mainTexture = packedTexture;
		atlas.spriteMaterial = material;
		
		for (int i = 0; i < rects.Length; i++) {
			// LoadImage returns null for missing images, and those entries get no sprite.
			if (textureList[i] == null) continue;
			
			// Converts the normalized rect to a pixel rect with y measured from the top; on a
			// 1024-wide sheet, an x of 0.25 becomes 256.
			Rect pixelCoordinates = NGUIMath.ConvertToPixels(rects[i], packedTexture.width, packedTexture.height, true);
			
			UISpriteData sprite = new UISpriteData();
			sprite.name = textureList[i].name;
			sprite.x = Mathf.RoundToInt(pixelCoordinates.x);
			sprite.y = Mathf.RoundToInt(pixelCoordinates.y);
			sprite.width = Mathf.RoundToInt(pixelCoordinates.width);
			sprite.height = Mathf.RoundToInt(pixelCoordinates.height);
			
			if (!sprites.Contains(sprite))
				sprites.Add(sprite);
			atlas.spriteList.Add(sprite);
		}
	}
	
	/// <summary>
	/// Same packing as the private overload, but on a new named GameObject. The local atlas,
	/// sprites, packedTexture and rects shadow the statics, so the runtime atlas is untouched.
	/// </summary>
	public static GameObject CreateAtlas(string uiatlas, List<Texture2D> textureList) {
		GameObject atlasObj = new GameObject(uiatlas);
		atlasObj.layer = 5;
		UIAtlas atlas = atlasObj.AddComponent<UIAtlas>();
		
		List<UISpriteData> sprites = new List<UISpriteData>();
		Texture2D packedTexture = new Texture2D(2048, 2048);
		Rect[] rects = packedTexture.PackTextures(textureList.ToArray(), 1);
		
		sprites.Clear();
		atlas.spriteList.Clear();
		
		Material material = new Material(Shader.Find("Unlit/Transparent Colored"));
		material.mainTexture = packedTexture;
		atlas.spriteMaterial = material;
		
		for (int i = 0; i < rects.Length; i++) {
			if (textureList[i] == null) {
				Debug.Log(i + " is null");
				continue;
			}
			
			Rect pixelCoordinates = NGUIMath.ConvertToPixels(rects[i], packedTexture.width, packedTexture.height, true);
			
			UISpriteData sprite = new UISpriteData();
			sprite.name = textureList[i].name;
			sprite.x = Mathf.RoundToInt(pixelCoordinates.x);
			sprite.y = Mathf.RoundToInt(pixelCoordinates.y);
			sprite.width = Mathf.RoundToInt(pixelCoordinates.width);
			sprite.height = Mathf.RoundToInt(pixelCoordinates.height);
			
			if (!sprites.Contains(sprite))
				sprites.Add(sprite);
			atlas.spriteList.Add(sprite);
		}
		return atlasObj;
	}
	
	/// <summary>
	/// Copies the object's sprite region out of the atlas texture into a new texture, which needs a
	/// readable texture. Sprite y counts from the top but GetPixels counts from the bottom: with
	/// height 2048, y 100 and sprite height 50, the copy starts at row 1898.
	/// </summary>
	public static Texture2D GetTexture(string obj) {
		Texture2D texture = (GetObject(obj).GetComponent<UISprite>().mainTexture as Texture2D);
		UISpriteData spriteData = GetObject(obj).GetComponent<UISprite>().GetAtlasSprite();
		
		Color[] pix = texture.GetPixels(spriteData.x, texture.height - spriteData.y - spriteData.height, spriteData.width, spriteData.height);
		Texture2D destTex = new Texture2D(spriteData.width, spriteData.height);
		destTex.SetPixels(pix);
		destTex.Apply();

		return destTex;
	}
	
	/// <summary>
	/// Coroutine that has to be started with StartCoroutine. Waiting for end of frame lets
	/// rendering finish before ReadPixels captures the whole screen.
	/// </summary>
	public static System.Collections.IEnumerator GetScreenShot(Rect rect, SpriteCallback func) {
		yield return new WaitForEndOfFrame();
		int width = Screen.width;
		int height = Screen.height;
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		tex.ReadPixels(new Rect(0,0, width, height),0,0);
		tex.Apply();
		
		// rect y counts from the top; with a screen 1080 high, y 100 and height 200, the crop
		// starts at row 780.
		Color[] col = tex.GetPixels((int)rect.x, Mathf.FloorToInt(tex.height - rect.y - rect.height), (int)rect.width, (int)rect.height);
		Debug.Log((int)rect.x + " " + Mathf.FloorToInt(tex.height - rect.y - rect.height) + " " + (int)rect.width + " " + (int)rect.height);
		Texture2D png = new Texture2D((int)rect.width, (int)rect.height);
		png.SetPixels(col);
		png.Apply();
		
		byte[] bytes = png.EncodeToPNG();
		// Both temporary textures are destroyed before the PNG bytes go to the callback.
		Destroy(tex);
		Destroy(png);
		func(bytes);
	}
	
	/// <summary>
	/// Renaming the texture to the resource name is what lets the runtime atlas sprites be found by
	/// the XML image names. Returns null when nothing loads.
	/// </summary>
	private static Texture2D LoadImage(string resource) {
		Texture2D tex = Resources.Load("Images/" + Instance.theme + "/" + resource) as Texture2D;
		
		if (tex != null) {
			tex.name = resource;
		} 
		
		return tex;
	}
	
	/// <summary>
	/// Resources.Load returns the same loaded asset each time, so Contains skips images shared
	/// between items. Because List.Contains(null) matches, at most one null entry is added. Nested
	/// items are scanned even when this item uses a named atlas.
	/// </summary>
	private static void AddImages(UIItem item, List<Texture2D> textures) {
		if (item.Atlas == string.Empty) {
			if (!textures.Contains(LoadImage(item.image)))
				textures.Add(LoadImage(item.image));
			
			if (!textures.Contains(LoadImage(item.hover_image)))
				textures.Add(LoadImage(item.hover_image));
			
			if (!textures.Contains(LoadImage(item.press_image)))
				textures.Add(LoadImage(item.press_image));
			
			if (!textures.Contains(LoadImage(item.toggle_image)))
				textures.Add(LoadImage(item.toggle_image));
		}
		
		foreach (UIItem i in item.Items)
			AddImages(i, textures);
		
		foreach (UIItem i in item.ChildItems)
			AddImages(i, textures);
	}

	/// <summary>
	/// Builds copies 1 to Quantity-1 and leaves item.Name set to the last copy's name. Replace
	/// removes every "_0", so "row_0" becomes "row" but "slot_05" becomes "slot5".
	/// </summary>
	private static void ItemLoop(UIItem item, UIPanel panel, GameObject parent = null) {
		var baseName = item.Name.Replace("_0", string.Empty);
		for (var i = 0; i < item.Quantity-1; i++) {
			item.Name = baseName + "_" + (i + 1);
			CreateItem(item, panel, parent);
		}
	}
	
	/// <summary>
	/// Null does nothing, and a type that matches none of the four strings adds no tweener.
	/// </summary>
	private static void AddTween(UITweenItem item, GameObject obj) {
		if (item != null) {
			if (item.type == "position") {
				obj.AddComponent<TweenPosition>();
				obj.GetComponent<TweenPosition>().from = new Vector2(item.from_x, item.from_y);
				obj.GetComponent<TweenPosition>().to = new Vector2(item.to_x, item.to_y);
				obj.GetComponent<TweenPosition>().delay = item.delay;
				obj.GetComponent<TweenPosition>().duration = item.duration;
			
				if (item.style == "loop")
					obj.GetComponent<TweenPosition>().style = UITweener.Style.Loop; 
				if (item.style == "pingpong")
					obj.GetComponent<TweenPosition>().style = UITweener.Style.PingPong;
				if (item.style == "once")
					obj.GetComponent<TweenPosition>().style = UITweener.Style.Once;
			}
		
			if (item.type == "scale") {
				obj.AddComponent<TweenScale>();
				// TweenScale takes Vector3 values, so the Vector2 converts with a z of 0.
				obj.GetComponent<TweenScale>().from = new Vector2(item.from_x, item.from_y);
				obj.GetComponent<TweenScale>().to = new Vector2(item.to_x, item.to_y);
				obj.GetComponent<TweenScale>().delay = item.delay;
				obj.GetComponent<TweenScale>().duration = item.duration;
			
				if (item.style == "loop")
					obj.GetComponent<TweenScale>().style = UITweener.Style.Loop; 
				if (item.style == "pingpong")
					obj.GetComponent<TweenScale>().style = UITweener.Style.PingPong;
				if (item.style == "once")
					obj.GetComponent<TweenScale>().style = UITweener.Style.Once;
			}

			if (item.type == "color") {
				obj.AddComponent<TweenColor>();
				obj.GetComponent<TweenColor>().from = NGUIText.ParseColor32(item.from_color, 0);
				obj.GetComponent<TweenColor>().to = NGUIText.ParseColor32(item.to_color, 0);
				obj.GetComponent<TweenColor>().delay = item.delay;
				obj.GetComponent<TweenColor>().duration = item.duration;
			
				if (item.style == "loop")
					obj.GetComponent<TweenColor>().style = UITweener.Style.Loop; 
				if (item.style == "pingpong")
					obj.GetComponent<TweenColor>().style = UITweener.Style.PingPong;
				if (item.style == "once")
					obj.GetComponent<TweenColor>().style = UITweener.Style.Once;
			}
		
			if (item.type == "rotation") {
				obj.AddComponent<TweenRotation>();
				// Rotation uses from_x and to_x as Z angles in degrees; from_y and to_y are
				// ignored.
				obj.GetComponent<TweenRotation>().from = new Vector3(0, 0, item.from_x);
				obj.GetComponent<TweenRotation>().to = new Vector3(0, 0, item.to_x);
				obj.GetComponent<TweenRotation>().delay = item.delay;
				obj.GetComponent<TweenRotation>().duration = item.duration;
			
				if(item.style == "loop")
					obj.GetComponent<TweenRotation>().style = UITweener.Style.Loop; 
				if(item.style == "pingpong")
					obj.GetComponent<TweenRotation>().style = UITweener.Style.PingPong;
				if(item.style == "once")
					obj.GetComponent<TweenRotation>().style = UITweener.Style.Once;
			}
		}
	}
	
	/// <summary>
	/// Each object is created under the root panel first, so it is under the UI root while its
	/// sprite is set up, and it is reparented afterwards when a parent is given.
	/// </summary>
	private static void CreateItem(UIItem item, UIPanel panel, GameObject parent = null) {
		GameObject obj = new GameObject(item.Name);
		obj.layer = 5;
		obj.transform.parent = panel.gameObject.transform;
		
		// Every type except object and panel gets a sprite, including label, whose sprite is
		// removed below.
		if (item.Type != "object" && item.Type != "panel") {
			obj.AddComponent<UISprite>();
			
			if (item.Atlas != string.Empty)
				obj.GetComponent<UISprite>().atlas = Resources.Load("Images/" + UIManager.Instance.theme + "/Atlas/" + item.Atlas, typeof(UIAtlas)) as UIAtlas;
			else
				obj.GetComponent<UISprite>().atlas = atlas;
			
			obj.GetComponent<UISprite>().spriteName = item.image;
			obj.GetComponent<UISprite>().depth = item.Depth;
			obj.GetComponent<UISprite>().color = Color.white;
			// Sizes the widget to the sprite's pixel dimensions.
			obj.GetComponent<UISprite>().MakePixelPerfect();
		}
		
		// Unity's bool conversion treats a null or destroyed parent as false.
		if (parent) {
			obj.transform.parent = parent.transform;
		}
		
		// Set after reparenting so x and y are relative to the final parent.
		obj.transform.localPosition = new Vector2(item.x, item.y);
		
		if (item.Type == "panel") {
			obj.AddComponent<UIPanel>();
			obj.GetComponent<UIPanel>().depth = item.Depth;
			obj.GetComponent<UIPanel>().clipping = UIDrawCall.Clipping.SoftClip;
			// Clip rectangle of width by height centered on the object's origin.
			obj.GetComponent<UIPanel>().baseClipRegion = new Vector4(0f, 0f, item.width, item.height);
		}
		
		// All state colors are white, so only the sprite swaps show state; the collider lets the
		// button receive input.
		if (item.Type == "button") {
			obj.AddComponent<UIButton>();
			obj.GetComponent<UIButton>().normalSprite = item.image;
			obj.GetComponent<UIButton>().hoverSprite = item.hover_image;
			obj.GetComponent<UIButton>().pressedSprite = item.press_image;
			obj.GetComponent<UIButton>().defaultColor = Color.white;
			obj.GetComponent<UIButton>().disabledColor = Color.white;
			obj.GetComponent<UIButton>().hover = Color.white;
			obj.GetComponent<UIButton>().pressed = Color.white;
			obj.GetComponent<UIButton>().SetState(UIButtonColor.State.Normal, true);
			NGUITools.AddWidgetCollider(obj);
			obj.GetComponent<BoxCollider>().isTrigger = false;
		}
		
		// The "_on" sprite is a separate object under the root panel, not under parent, and is
		// placed at the item's x and y in that panel's space.
		if (item.Type == "toggle") {
			GameObject onObject = new GameObject(item.Name + "_on");
			onObject.layer = 5;
			onObject.transform.parent = panel.gameObject.transform;
			onObject.AddComponent<UISprite>();
			
			if (item.Atlas != string.Empty)
				onObject.GetComponent<UISprite>().atlas = Resources.Load("Images/" + UIManager.Instance.theme + "/Atlas/" + item.Atlas, typeof(UIAtlas)) as UIAtlas;
			else
				onObject.GetComponent<UISprite>().atlas = atlas;
			
			onObject.GetComponent<UISprite>().spriteName = item.toggle_image;
			onObject.GetComponent<UISprite>().depth = item.Depth;
			onObject.GetComponent<UISprite>().color = Color.white;
			onObject.GetComponent<UISprite>().MakePixelPerfect();
			onObject.transform.localPosition = new Vector2(item.x, item.y);
			onObject.GetComponent<UISprite>().alpha = 0.001f;
			obj.AddComponent<UIToggleItem>();
			NGUITools.AddWidgetCollider(obj);
			obj.GetComponent<BoxCollider>().isTrigger = false;
			uiObjects.Add(onObject);
		}
		
		// The mark is a child named "Checkbox" centered on the box. Every checkbox uses that name,
		// so a name lookup finds only the first one. UIToggle shows the mark through activeSprite,
		// and group links checkboxes that share a number.
		if (item.Type == "checkbox") {
			GameObject markObject = new GameObject("Checkbox");
			markObject.layer = 5;
			markObject.transform.parent = panel.gameObject.transform;
			markObject.AddComponent<UISprite>();
			
			if (item.Atlas != string.Empty)
				markObject.GetComponent<UISprite>().atlas = Resources.Load("Images/" + UIManager.Instance.theme + "/Atlas/" + item.Atlas, typeof(UIAtlas)) as UIAtlas;
			else
				markObject.GetComponent<UISprite>().atlas = atlas;
			
			markObject.GetComponent<UISprite>().spriteName = item.toggle_image;
			markObject.GetComponent<UISprite>().depth = item.Depth;
			markObject.GetComponent<UISprite>().color = Color.white;
			markObject.GetComponent<UISprite>().MakePixelPerfect();
			markObject.transform.parent = obj.transform;
			markObject.transform.localPosition = new Vector2(0f, 0f);
			obj.AddComponent<UIToggle>();
			obj.GetComponent<UIToggle>().activeSprite = markObject.GetComponent<UISprite>();
			obj.GetComponent<UIToggle>().group = item.Group;
			NGUITools.AddWidgetCollider(obj);
			obj.GetComponent<BoxCollider>().isTrigger = false;
			uiObjects.Add(markObject);
		}
		
		// Frames are atlas sprites whose names start with Prefix; the animation starts paused.
		if (item.Type == "animation") {
			obj.AddComponent<UISpriteAnimation>();
			obj.GetComponent<UISpriteAnimation>().namePrefix = item.Prefix;
			obj.GetComponent<UISpriteAnimation>().loop = item.loop;
			obj.GetComponent<UISpriteAnimation>().Pause();
		}
		
		if (item.Type == "label") {
			// Destroy is deferred to the end of the frame, so the sprite still exists while the
			// rest of this method runs.
			GameObject.Destroy(obj.GetComponent<UISprite>());
		}
		
		// The fill and optional thumb are siblings of the bar sharing its parent, since
		// reparenting has already happened, and sit at the same x and y.
		if (item.Type == "progress") {
			GameObject fillObject = new GameObject(item.Name + "_fill");
			fillObject.layer = 5;
			fillObject.transform.parent = obj.transform.parent;
			fillObject.AddComponent<UISprite>();
			
			if (item.Atlas != string.Empty)
				fillObject.GetComponent<UISprite>().atlas = Resources.Load("Images/" + UIManager.Instance.theme + "/Atlas/" + item.Atlas, typeof(UIAtlas)) as UIAtlas;
			else
				fillObject.GetComponent<UISprite>().atlas = atlas;
		
			fillObject.GetComponent<UISprite>().spriteName = item.hover_image;
			fillObject.GetComponent<UISprite>().depth = item.Depth + 1;
			fillObject.GetComponent<UISprite>().type = UIBasicSprite.Type.Filled;
			fillObject.GetComponent<UISprite>().color = Color.white;
			fillObject.GetComponent<UISprite>().MakePixelPerfect();
			fillObject.transform.localPosition = new Vector2(item.x, item.y);
			obj.AddComponent<UIProgressBar>();
			obj.GetComponent<UIProgressBar>().foregroundWidget = fillObject.GetComponent<UISprite>();
			obj.GetComponent<UIProgressBar>().backgroundWidget = obj.GetComponent<UISprite>();
			
			if (item.press_image != null) {
				GameObject thumbObject = new GameObject(item.Name + "_thumb");
				thumbObject.layer = 5;
				thumbObject.transform.parent = obj.transform.parent;
				thumbObject.AddComponent<UISprite>();
			
				if (item.Atlas != string.Empty)
					thumbObject.GetComponent<UISprite>().atlas = Resources.Load("Images/" + UIManager.Instance.theme + "/Atlas/" + item.Atlas, typeof(UIAtlas)) as UIAtlas;
				else
					thumbObject.GetComponent<UISprite>().atlas = atlas;
			
				thumbObject.GetComponent<UISprite>().spriteName = item.press_image;
				thumbObject.GetComponent<UISprite>().depth = item.Depth + 2;
				thumbObject.GetComponent<UISprite>().color = Color.white;
				thumbObject.GetComponent<UISprite>().MakePixelPerfect();
				thumbObject.transform.localPosition = new Vector2(item.x, item.y);
				NGUITools.AddWidgetCollider(thumbObject);
				thumbObject.GetComponent<BoxCollider>().isTrigger = false;
				obj.GetComponent<UIProgressBar>().thumb = thumbObject.transform;
				uiObjects.Add(thumbObject);
			}
		
			// For progress bars the direction sets both the bar's direction and the fill sprite's
			// axis.
			if (item.direction == "LeftToRight") {
				obj.GetComponent<UIProgressBar>().fillDirection = UIProgressBar.FillDirection.LeftToRight;
				fillObject.GetComponent<UISprite>().fillDirection = UIBasicSprite.FillDirection.Horizontal;
			}
		
			if (item.direction == "RightToLeft") {
				obj.GetComponent<UIProgressBar>().fillDirection = UIProgressBar.FillDirection.RightToLeft;
				fillObject.GetComponent<UISprite>().fillDirection = UIBasicSprite.FillDirection.Horizontal;
			}
		
			if (item.direction == "TopToBottom") {
				obj.GetComponent<UIProgressBar>().fillDirection = UIProgressBar.FillDirection.TopToBottom;
				fillObject.GetComponent<UISprite>().fillDirection = UIBasicSprite.FillDirection.Vertical;
			}
		
			if (item.direction == "BottomToTop") {
				obj.GetComponent<UIProgressBar>().fillDirection = UIProgressBar.FillDirection.BottomToTop;
				fillObject.GetComponent<UISprite>().fillDirection = UIBasicSprite.FillDirection.Vertical;
			}
			
			uiObjects.Add(fillObject);
		}
		
		// The fill is optional (hover_image) but the thumb is always built, using press_image.
		if (item.Type == "slider") {
			obj.AddComponent<UISlider>();
			
			if (item.hover_image != null) {
				GameObject fillObject = new GameObject(item.Name + "_fill");
				fillObject.layer = 5;
				fillObject.transform.parent = obj.transform.parent;
				fillObject.AddComponent<UISprite>();
				
				if (item.Atlas != string.Empty)
					fillObject.GetComponent<UISprite>().atlas = Resources.Load("Images/" + UIManager.Instance.theme + "/Atlas/" + item.Atlas, typeof(UIAtlas)) as UIAtlas;
				else
					fillObject.GetComponent<UISprite>().atlas = atlas;

				fillObject.GetComponent<UISprite>().spriteName = item.hover_image;
				fillObject.GetComponent<UISprite>().depth = item.Depth + 1;
				fillObject.GetComponent<UISprite>().color = Color.white;
				fillObject.GetComponent<UISprite>().MakePixelPerfect();
				fillObject.transform.localPosition = new Vector2(item.x, item.y);
				obj.GetComponent<UISlider>().foregroundWidget = fillObject.GetComponent<UISprite>();
				uiObjects.Add(fillObject);
			}
			
			GameObject thumbObject = new GameObject(item.Name + "_thumb");
			thumbObject.layer = 5;
			thumbObject.transform.parent = obj.transform.parent;
			thumbObject.AddComponent<UISprite>();
			
			if (item.Atlas != string.Empty)
				thumbObject.GetComponent<UISprite>().atlas = Resources.Load("Images/" + UIManager.Instance.theme + "/Atlas/" + item.Atlas, typeof(UIAtlas)) as UIAtlas;
			else
				thumbObject.GetComponent<UISprite>().atlas = atlas;
			
			thumbObject.GetComponent<UISprite>().spriteName = item.press_image;
			thumbObject.GetComponent<UISprite>().depth = item.Depth + 2;
			thumbObject.GetComponent<UISprite>().color = Color.white;
			thumbObject.GetComponent<UISprite>().MakePixelPerfect();
			thumbObject.transform.localPosition = new Vector2(item.x, item.y);
			NGUITools.AddWidgetCollider(thumbObject);
			thumbObject.GetComponent<BoxCollider>().isTrigger = false;
			uiObjects.Add(thumbObject);
			obj.GetComponent<UISlider>().backgroundWidget = obj.GetComponent<UISprite>();
			obj.GetComponent<UISlider>().thumb = thumbObject.transform;
			
			if (item.direction == "LeftToRight")
				obj.GetComponent<UISlider>().fillDirection = UIProgressBar.FillDirection.LeftToRight;
			
			if (item.direction == "RightToLeft")
				obj.GetComponent<UISlider>().fillDirection = UIProgressBar.FillDirection.RightToLeft;
			
			if (item.direction == "TopToBottom")
				obj.GetComponent<UISlider>().fillDirection = UIProgressBar.FillDirection.TopToBottom;
			
			if (item.direction == "BottomToTop")
				obj.GetComponent<UISlider>().fillDirection = UIProgressBar.FillDirection.BottomToTop;
		}

		// Added after its fill, thumb or mark objects, so those appear earlier in the list.
		uiObjects.Add(obj);

		// Each label is a child of the item and uses the theme font named by ui.font.
		foreach (UILabelItem label in item.Labels) {
			GameObject _label = new GameObject(label.Name);
			_label.layer = 5;
			_label.AddComponent<UILabel>();
			
			if (label.Align == "center") _label.GetComponent<UILabel>().pivot = UIWidget.Pivot.Top;
			if (label.Align == "left") _label.GetComponent<UILabel>().pivot = UIWidget.Pivot.TopLeft;
			if (label.Align == "right") _label.GetComponent<UILabel>().pivot = UIWidget.Pivot.TopRight;
			if (label.Align == "bottom") _label.GetComponent<UILabel>().pivot = UIWidget.Pivot.Bottom;
			
			if (label.effect == "shadow")
				_label.GetComponent<UILabel>().effectStyle = UILabel.Effect.Shadow;
			if (label.effect == "outline")
				_label.GetComponent<UILabel>().effectStyle = UILabel.Effect.Outline;
			
			if (label.width > 0) {
				_label.GetComponent<UILabel>().overflowMethod = UILabel.Overflow.ResizeHeight;
				_label.GetComponent<UILabel>().width = label.width;
				_label.GetComponent<UILabel>().height = label.height;
			} else {
				_label.GetComponent<UILabel>().overflowMethod = UILabel.Overflow.ResizeFreely;
			}
			
			if (label.type == "chat") {
				_label.GetComponent<UILabel>().overflowMethod = UILabel.Overflow.ClampContent;
				_label.AddComponent<UITextList>();
				_label.GetComponent<UITextList>().textLabel = _label.GetComponent<UILabel>();
				_label.GetComponent<UITextList>().style = UITextList.Style.Chat;
			}
			
			_label.GetComponent<UILabel>().color = NGUIText.ParseColor32(label.color, 0);
			// Turns literal backslash-n sequences from the XML into real line breaks.
			_label.GetComponent<UILabel>().text = label.text.Replace("\\n", "\n");
			_label.GetComponent<UILabel>().fontSize = label.Size;
			_label.GetComponent<UILabel>().keepCrispWhenShrunk = UILabel.Crispness.Always;
			_label.GetComponent<UILabel>().applyGradient = false;
			
			_label.GetComponent<UILabel>().trueTypeFont = Resources.Load("Images/" + UIManager.Instance.theme + "/" + ui.font, typeof(Font)) as Font;

			_label.GetComponent<UILabel>().depth = label.Depth;
			_label.GetComponent<UILabel>().maxLineCount = label.lines;
			_label.transform.parent = obj.transform;
			// The label's top sits at y + height, so y -10 with height 30 places it at local y 20.
			_label.transform.localPosition = new Vector2(label.x, label.y + label.height);
			
			// Checked inside the label loop: the item's own object gets the UIInput and uses this
			// label as its display, and the input type, validation, limit and colors come from the
			// label.
			if (item.Type == "input") {
				obj.AddComponent<UIInput>();
				obj.GetComponent<UIInput>().label = _label.GetComponent<UILabel>();
				_label.GetComponent<UILabel>().overflowMethod = UILabel.Overflow.ClampContent;
				
				if (label.type == "standard") obj.GetComponent<UIInput>().inputType = UIInput.InputType.Standard;
				if (label.type == "password") obj.GetComponent<UIInput>().inputType = UIInput.InputType.Password;
				
				if (label.filter == string.Empty) obj.GetComponent<UIInput>().validation = UIInput.Validation.None;
				if (label.filter == "alphanumeric") obj.GetComponent<UIInput>().validation = UIInput.Validation.Alphanumeric;
				if (label.filter == "float") obj.GetComponent<UIInput>().validation = UIInput.Validation.Float;
				if (label.filter == "integer") obj.GetComponent<UIInput>().validation = UIInput.Validation.Integer;
				if (label.filter == "name") obj.GetComponent<UIInput>().validation = UIInput.Validation.Name;
				if (label.filter == "username") obj.GetComponent<UIInput>().validation = UIInput.Validation.Username;
				
				obj.GetComponent<UIInput>().characterLimit = label.limit;
				// NGUI stores the input's value under this key, so items that share a name share
				// saved text.
				obj.GetComponent<UIInput>().savedAs = item.Name;
				obj.GetComponent<UIInput>().activeTextColor = NGUIText.ParseColor32(label.color, 0);
				obj.GetComponent<UIInput>().caretColor = NGUIText.ParseColor32(label.color, 0);
				NGUITools.AddWidgetCollider(obj);
				obj.GetComponent<BoxCollider>().isTrigger = false;
			}

			uiObjects.Add(_label);
			AddTween(label.tweener, _label);
		}
		
		// The item's tween is added after its labels so it sits on the finished object.
		AddTween(item.tweener, obj);
		
		// Deactivation happens after all components exist but before the children below are built.
		if (!item.active)
			NGUITools.SetActive(obj, false);
		
		foreach (UIItem i in item.Items) {
			// Sets active on the deserialized item, so later copies made by ItemLoop also see it
			// as false.
			i.active = false;
			CreateItem(i, panel, obj);
		}
		
		// Children keep their own active flag and are parented to this object through CreateItem.
		foreach (UIItem i in item.ChildItems)
			CreateItem(i, panel, obj);
	}
}
