/// <summary>
/// Callback for objects that react when the graphics quality level changes.
/// </summary>
public interface IGfxQualityListener
{
	void ChangeGfxQuality(GfxQualitySettings.GfxQuality quality);
}
