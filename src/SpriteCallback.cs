/// <summary>
/// Receives the PNG bytes of the part of the screen that UIManager.GetScreenShot captured.
/// </summary>
public delegate void SpriteCallback(byte[] bytes);
