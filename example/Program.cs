// Does the engine's and the game's part: starts UIManager as the engine would, sets a theme, loads
// layout.xml and prints what UIManager built.
using System;
using System.IO;
using UnityEngine;

new GameObject("UIManager").AddComponent<UIManager>();
UIManager.SetTheme("default");
UIManager.LoadUI(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "layout.xml")));

foreach (GameObject obj in UIManager.uiObjects) {
	Vector3 position = obj.transform.localPosition;
	UISprite sprite = obj.GetComponent<UISprite>();
	UILabel label = obj.GetComponent<UILabel>();
	string shows = sprite != null ? $"sprite {sprite.spriteName} {sprite.width}x{sprite.height}" : label != null ? $"text \"{label.text.Replace("\n", "\\n")}\"" : "";
	Console.WriteLine($"{obj.name,-13} {(obj.activeInHierarchy ? "active" : "inactive"),-8} ({position.x}, {position.y}) {shows}");
}
Console.WriteLine($"atlas: {UIManager.packedTexture.width}x{UIManager.packedTexture.height}, {UIManager.atlas.spriteList.Count} sprites");
