/*
 * Checks UIManager's static calls against the example's layout.xml and the PNGs under
 * Resources/Images, both read from the test program's output folder. Most tests begin with Load,
 * which adds a new UIManager, sets the theme and builds the layout; they then reach the built
 * objects by name through GetObject and check their NGUI components. The tests share static state
 * that Load does not clear: UIManager's statics, the Resources.assets cache, Screen.frame and the
 * stub UIToggle list. Expected sizes and pixels come from the placeholder art, so changing an
 * image changes these numbers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageSharp;
using UnityEngine;
using Xunit;

// Each test drives UIManager as a game does, started as the engine starts it, on the example's
// layout and placeholder art.
public class UIManagerTests {
	/// <summary>
	/// Read once, when the class is first used; a missing layout.xml beside the test binary fails
	/// every test that touches it.
	/// </summary>
	private static readonly string Layout = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "layout.xml"));
	
	/// <summary>
	/// Each call makes a new manager object, whose Awake and Start have already run when SetTheme
	/// is called, since the stub's AddComponent runs both. SetTheme comes first because the theme
	/// decides which images LoadUI packs, as the "none" half of the first test shows.
	/// </summary>
	private static void Load(string xml, string theme = "default") {
		new GameObject("UIManager").AddComponent<UIManager>();
		UIManager.SetTheme(theme);
		UIManager.LoadUI(xml);
	}
	
	/// <summary>
	/// GetObject can return null (see the Bare_thumb assert), and this helper would then throw, so
	/// use it only for names the layout builds; a missing component gives null.
	/// </summary>
	private static T Get<T>(string name) where T : Component {
		return UIManager.GetObject(name).GetComponent<T>();
	}
	
	/// <summary>
	/// Resources.Load caches by path, so each call for one name gives the same Texture2D, or null
	/// when the theme has no such PNG.
	/// </summary>
	private static Texture2D Image(string name) {
		return Resources.Load("Images/default/" + name) as Texture2D;
	}
	
	[Fact]
	public void LoadUITakesTheThemesImagesIntoOneAtlasAndSizesSpritesFromThem() {
		Load(Layout);
		Assert.Equal("default", UIManager.GetTheme());
		UISprite background = Get<UISprite>("Background"), play = Get<UISprite>("Play");
		Assert.Equal((64, 48), (background.width, background.height));
		Assert.Equal((48, 16), (play.width, play.height));
		Assert.Same(UIManager.atlas, play.atlas);
		// Ordinal sorting makes the check independent of the atlas order, which PackTextures sets
		// tallest first.
		Assert.Equal(new[] { "bar", "bar_fill", "bg", "box", "button", "button_hover", "button_press", "check", "field", "lid", "star", "thumb", "toggle", "toggle_on", "walk_1" },
			UIManager.atlas.spriteList.Select(sprite => sprite.name).OrderBy(name => name, StringComparer.Ordinal));
		
		// A second Load in the same test replaces the UI; a theme without images gives an empty
		// atlas, and sprites keep the widget's default width of 0.
		Load(Layout, "none");
		Assert.Equal("none", UIManager.GetTheme());
		Assert.Empty(UIManager.atlas.spriteList);
		Assert.Equal(0, Get<UISprite>("Background").width);
	}
	
	[Fact]
	public void LoadUIBuildsGridsPopupsHiddenChildAndCopiedItems() {
		Load(Layout);
		UIGrid slots = Get<UIGrid>("Slots");
		Assert.Equal((20f, 20f, 3, true), (slots.cellWidth, slots.cellHeight, slots.maxPerLine, slots.hideInactive));
		Assert.Same(slots.transform, UIManager.GetObject("Key").transform.parent);
		UIPanel shop = Get<UIPanel>("Shop");
		Assert.Equal((600, UIDrawCall.Clipping.SoftClip, new Vector4(0f, 0f, 300f, 200f)), (shop.depth, shop.clipping, shop.baseClipRegion));
		Assert.Same(shop.transform, UIManager.GetObject("ShopFrame").transform.parent);
		Assert.Same(shop.transform, UIManager.GetObject("ShopGrid").transform.parent);
		Assert.Same(UIManager.GetObject("ShopGrid").transform, UIManager.GetObject("Coin").transform.parent);
		Assert.False(UIManager.GetActive("Lid"));
		Assert.Same(UIManager.GetObject("Chest").transform, UIManager.GetObject("Lid").transform.parent);
		Assert.Same(UIManager.GetObject("Chest").transform, UIManager.GetObject("Lock").transform.parent);
		Assert.True(UIManager.GetActive("Lock"));
		Assert.Equal(new[] { "Star_0", "Star_1", "Star_2" }, UIManager.uiObjects.Select(obj => obj.name).Where(name => name.StartsWith("Star_")));
		Assert.NotNull(UIManager.GetObject("Star_2").transform.FindChild("StarCount"));
		
		Load("<UIRoot><Popups><Popup name=\"Plain\"/></Popups></UIRoot>");
		// A popup with no attributes gets depth 500 and no clipping, against the 600 and soft clip
		// that Shop's layout entry gives.
		Assert.Equal((500, UIDrawCall.Clipping.None), (Get<UIPanel>("Plain").depth, Get<UIPanel>("Plain").clipping));
	}
	
	[Fact]
	public void LoadUIBuildsEachItemType() {
		Load(Layout);
		UISprite on = Get<UISprite>("Sound_on");
		// Two clicks bring the alpha back to 0.001, so the toggle's state is only the flag in
		// UIToggleItem.
		Assert.Equal(0.001f, on.alpha);
		Get<UIToggleItem>("Sound").OnClick();
		Assert.Equal(1f, on.alpha);
		Get<UIToggleItem>("Sound").OnClick();
		Assert.Equal(0.001f, on.alpha);
		
		UIToggle optionB = Get<UIToggle>("OptionB");
		Assert.Equal(1, optionB.group);
		Assert.Equal("check", ((UISprite)optionB.activeSprite).spriteName);
		Assert.Same(optionB.transform, optionB.activeSprite.transform.parent);
		
		UISpriteAnimation runner = Get<UISpriteAnimation>("Runner");
		Assert.Equal(("walk_", false), (runner.namePrefix, runner.loop));
		
		UILabel title = Get<UILabel>("TitleText");
		Assert.Equal(("Hello\nWorld", UIWidget.Pivot.TopLeft, UILabel.Effect.Shadow, 24), (title.text, title.pivot, title.effectStyle, title.fontSize));
		Assert.Equal((UILabel.Overflow.ResizeHeight, 200, 2), (title.overflowMethod, title.width, title.maxLineCount));
		Assert.Equal(new Vector3(0f, 40f, 0f), title.transform.localPosition);
		Assert.Null(Get<UISprite>("Title"));
		UILabel chat = Get<UILabel>("ChatText");
		Assert.Equal((UIWidget.Pivot.Bottom, UILabel.Overflow.ClampContent), (chat.pivot, chat.overflowMethod));
		// A label with no color attribute is drawn opaque.
		Assert.Equal(1f, chat.alpha);
		Assert.Same(chat, Get<UITextList>("ChatText").textLabel);
		Assert.Null(Get<UITextList>("TitleText"));
		
		UIProgressBar health = Get<UIProgressBar>("Health");
		UISprite healthFill = Get<UISprite>("Health_fill");
		// A right-to-left bar fills horizontally; the bottom-to-top bar at the end of this test
		// fills vertically.
		Assert.Equal((UIProgressBar.FillDirection.RightToLeft, UIBasicSprite.FillDirection.Horizontal), (health.fillDirection, healthFill.fillDirection));
		Assert.Equal((UIBasicSprite.Type.Filled, 5), (healthFill.type, healthFill.depth));
		Assert.Same(healthFill, health.foregroundWidget);
		Assert.Same(Get<UISprite>("Health"), health.backgroundWidget);
		Assert.Same(UIManager.GetObject("Health_thumb").transform, health.thumb);
		
		UISlider volume = Get<UISlider>("Volume");
		Assert.Same(Get<UISprite>("Volume_fill"), volume.foregroundWidget);
		Assert.Same(UIManager.GetObject("Volume_thumb").transform, volume.thumb);
		Assert.Equal(6, Get<UISprite>("Volume_thumb").depth);
		
		UIInput input = Get<UIInput>("NameInput");
		Assert.Same(Get<UILabel>("NameText"), input.label);
		Assert.Equal((UIInput.InputType.Password, UIInput.Validation.Alphanumeric, 12, "NameInput"), (input.inputType, input.validation, input.characterLimit, input.savedAs));
		Assert.Equal((new Color(1f, 0f, 0f, 1f), new Color(1f, 0f, 0f, 1f)), (input.activeTextColor, input.caretColor));
		Assert.NotNull(Get<BoxCollider>("NameInput"));
		
		Assert.Equal((10, new Vector4(0f, 0f, 200f, 100f)), (Get<UIPanel>("Inventory").depth, Get<UIPanel>("Inventory").baseClipRegion));
		Assert.Null(Get<UISprite>("Inventory"));
		
		// A progress item with no thumb image gets no thumb object and a null thumb field.
		Load("<UIRoot><Sprites><Item name=\"Bare\" type=\"progress\" direction=\"BottomToTop\"><image>bar</image><hover_image>bar_fill</hover_image></Item></Sprites></UIRoot>");
		Assert.Null(Get<UIProgressBar>("Bare").thumb);
		Assert.Null(UIManager.GetObject("Bare_thumb"));
		Assert.Equal(UIBasicSprite.FillDirection.Vertical, Get<UISprite>("Bare_fill").fillDirection);
	}
	
	[Fact]
	public void LoadUIAddsEachTweenTypeWithItsStyle() {
		Load(Layout);
		TweenPosition position = Get<TweenPosition>("Shop");
		Assert.Equal((new Vector3(0f, -400f, 0f), new Vector3(20f, 10f, 0f), 0.3f), (position.from, position.to, position.duration));
		TweenScale scale = Get<TweenScale>("Play");
		Assert.Equal((new Vector3(1f, 1f, 0f), new Vector3(2f, 2f, 0f), UITweener.Style.PingPong), (scale.from, scale.to, scale.style));
		TweenColor color = Get<TweenColor>("TitleText");
		// A colour tween with no start colour starts from white.
		Assert.Equal((Color.white, new Color(1f, 0f, 0f, 1f), 2f, UITweener.Style.Loop), (color.from, color.to, color.duration, color.style));
		TweenRotation rotation = Get<TweenRotation>("Runner");
		Assert.Equal((new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 360f), 0.5f), (rotation.from, rotation.to, rotation.delay));
		// An item without a tween element gets no tween component.
		Assert.Null(Get<TweenPosition>("Background"));
	}
	
	[Fact]
	public void TextsAreSetOnEveryLabelOfTheNameAndRead() {
		Load(Layout);
		// The label checked is the copy under Star_2, so the text reached every StarCount, not
		// only the first one found.
		UIManager.SetText("StarCount", "5");
		Assert.Equal("5", UIManager.GetObject("Star_2").transform.FindChild("StarCount").gameObject.GetComponent<UILabel>().text);
		UIManager.SetTextOnObject("Play", "PlayText", "Go");
		Assert.Equal("Go", UIManager.GetText("PlayText"));
		// An unknown name reads as an empty string, but SetTextOnObject with an unknown child
		// throws.
		Assert.Equal(string.Empty, UIManager.GetText("Nothing"));
		Assert.Throws<NullReferenceException>(() => UIManager.SetTextOnObject("Play", "Nothing", "x"));
	}
	
	[Fact]
	public void InputTextAndCursor() {
		Load(Layout);
		Get<UIInput>("NameInput").value = "Ann";
		Assert.Equal("Ann", UIManager.GetInputText("NameInput"));
		Assert.Equal(string.Empty, UIManager.GetInputText("Nothing"));
		UIManager.EnableCursor("NameInput");
		Assert.True(UIManager.IsCursorEnabled("NameInput"));
		UIManager.DisableCursor("NameInput");
		Assert.False(UIManager.IsCursorEnabled("NameInput"));
	}
	
	[Fact]
	public void SetProgressGivesTheBarValueOverMax() {
		Load(Layout);
		UIManager.SetProgress("Health", 30f, 120f);
		// 30 over a maximum of 120 gives 0.25.
		Assert.Equal(0.25f, Get<UIProgressBar>("Health").value);
	}
	
	[Fact]
	public void SetActiveAndGetActive() {
		Load(Layout);
		UIManager.SetActive("Chest", false);
		Assert.False(UIManager.GetActive("Chest"));
		// Lock is hidden only through its parent; its own flag never changes, so showing Chest
		// shows it again.
		Assert.False(UIManager.GetActive("Lock"));
		UIManager.SetActive("Chest", true);
		Assert.True(UIManager.GetActive("Lock"));
		UIManager.SetActive("Lid", true);
		Assert.True(UIManager.GetActive("Lid"));
		// GetActive on an unknown name gives false rather than throwing.
		Assert.False(UIManager.GetActive("Nothing"));
	}
	
	[Fact]
	public void SetCheckboxSwitchesTheOthersOfItsGroupOff() {
		Load(Layout);
		UIToggle optionA = Get<UIToggle>("OptionA"), optionB = Get<UIToggle>("OptionB");
		UIManager.SetCheckbox("OptionA", true);
		Assert.Equal((true, 1f), (optionA.value, optionA.activeSprite.alpha));
		UIManager.SetCheckbox("OptionB", true);
		// B's Set switches A off because both are in group 1 and the stub keeps every UIToggle in
		// one static list.
		Assert.Equal((false, 0f, true, 1f), (optionA.value, optionA.activeSprite.alpha, optionB.value, optionB.activeSprite.alpha));
	}
	
	[Fact]
	public void SetPositionAndMovePopupFromWhereItIs() {
		Load(Layout);
		UIManager.SetPosition(UIManager.GetObject("Play"), new Vector2(5f, 6f));
		Assert.Equal(new Vector3(5f, 6f, 0f), UIManager.GetObject("Play").transform.localPosition);
		TweenPosition tween = Get<TweenPosition>("Shop");
		// Disabled first so the test shows MovePopup enables the tween again. The new start is the
		// old end (20, 10) and the new end adds the offset: (20 + 100, 10 − 50) = (120, −40).
		tween.enabled = false;
		UIManager.MovePopup("Shop", 100f, -50f);
		Assert.Equal((new Vector3(20f, 10f, 0f), new Vector3(120f, -40f, 0f), true), (tween.from, tween.to, tween.enabled));
	}
	
	[Fact]
	public void CreateAtlasBuildsANamedAtlasThatAnItemCanName() {
		Load(Layout);
		UIAtlas shared = UIManager.atlas;
		// The null slot is skipped, so only two sprites are named; the shared atlas is not
		// replaced.
		UIAtlas icons = UIManager.CreateAtlas("Icons", new List<Texture2D> { Image("star"), null, Image("thumb") }).GetComponent<UIAtlas>();
		Assert.Equal(new[] { "star", "thumb" }, icons.spriteList.Select(sprite => sprite.name));
		Assert.Same(shared, UIManager.atlas);
		
		// LoadUI finds a named atlas through Resources.Load under this path; the entry stays in
		// the static cache for the tests that run after this one.
		Resources.assets["Images/default/Atlas/Icons"] = icons;
		Load("<UIRoot><Sprites><Item name=\"Badge\" atlas=\"Icons\"><image>thumb</image></Item></Sprites></UIRoot>");
		UISprite badge = Get<UISprite>("Badge");
		Assert.Same(icons, badge.atlas);
		// 8x14 is the thumb image's own size, read from the Icons atlas.
		Assert.Equal((8, 14), (badge.width, badge.height));
		Assert.Empty(UIManager.atlas.spriteList);
	}
	
	[Fact]
	public void GetTextureCutsTheImagesOwnPixelsOutOfTheAtlas() {
		Load(Layout);
		foreach ((string obj, string image) in new[] { ("Play", "button"), ("Lid", "lid"), ("Health_thumb", "thumb") }) {
			// Equal pixels show that the rect LoadUI keeps for each sprite matches where
			// PackTextures placed it, padding included.
			Texture2D cut = UIManager.GetTexture(obj), own = Image(image);
			Assert.Equal((own.width, own.height), (cut.width, cut.height));
			Assert.Equal(own.GetPixels(0, 0, own.width, own.height), cut.GetPixels(0, 0, cut.width, cut.height));
		}
	}
	
	[Fact]
	public void GetScreenShotHandsOnThePNGOfTheRectCountedFromTheTop() {
		// Pixel i of the 8x6 frame has red i/255 and lies at column i % 8 of row i / 8 counted
		// from the bottom. The rect (2, 1, 3, 2) counted from the top covers bottom rows 6 − 1 − 2
		// = 3 and 4, columns 2 to 4, so the PNG's rows read 34–36 then 26–28.
		Texture2D frame = new Texture2D(8, 6);
		frame.SetPixels(Enumerable.Range(0, 48).Select(i => new Color(i / 255f, 0f, 0f, 1f)).ToArray());
		Screen.frame = frame;
		byte[] png = null;
		IEnumerator shot = UIManager.GetScreenShot(new Rect(2f, 1f, 3f, 2f), bytes => png = bytes);
		// Nothing runs coroutines here, so the test steps it: the first step waits for the end of
		// the frame before any capture, and the second captures and calls back.
		Assert.True(shot.MoveNext());
		Assert.IsType<WaitForEndOfFrame>(shot.Current);
		Assert.Null(png);
		Assert.False(shot.MoveNext());
		
		ImageResult image = ImageResult.FromMemory(png, ColorComponents.RedGreenBlueAlpha);
		Assert.Equal((3, 2), (image.Width, image.Height));
		// Its top row is the frame's second row from the top (row 4 of 6 counted from the bottom).
		Assert.Equal(new byte[] { 34, 35, 36, 26, 27, 28 }, Enumerable.Range(0, 6).Select(i => image.Data[i * 4]));
	}
	
	[Fact]
	public void GetObjectSkipsADestroyedObjectForTheNextOfItsName() {
		Load(Layout);
		GameObject first = UIManager.GetObject("Checkbox");
		// The stub's Destroy makes the object compare equal to null, so GetObject passes it over
		// for the other object of the same name, the one under OptionB.
		GameObject.Destroy(first);
		GameObject next = UIManager.GetObject("Checkbox");
		Assert.NotSame(first, next);
		Assert.Same(UIManager.GetObject("OptionB").transform, next.transform.parent);
	}
}
