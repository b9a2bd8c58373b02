/*
 * Sets the engine-wide shader LOD limit and anti-aliasing for each graphics quality level; it is a
 * plain class rather than a component and does not register itself with GfxQualitySettings.
 */
using UnityEngine;

public class GfxShaderLod : IGfxQualityListener
{
	public void ChangeGfxQuality(GfxQualitySettings.GfxQuality quality)
	{
		switch(quality)
		{
		case GfxQualitySettings.GfxQuality.Extreme:
			
			Shader.globalMaximumLOD = 450;
			// Extreme and Best share LOD 450 with 2x anti-aliasing; lower levels turn
			// anti-aliasing off and step the LOD limit down 450, 350, 250, 150.
			QualitySettings.antiAliasing = 2;
			break;
		case GfxQualitySettings.GfxQuality.Best:
		
			Shader.globalMaximumLOD = 450;
			QualitySettings.antiAliasing = 2;
			break;
		case GfxQualitySettings.GfxQuality.High:
		
			Shader.globalMaximumLOD = 450;
			QualitySettings.antiAliasing = 0;
			break;	
		case GfxQualitySettings.GfxQuality.Medium:
			
			Shader.globalMaximumLOD = 350;
			QualitySettings.antiAliasing = 0;
			break;	
		case GfxQualitySettings.GfxQuality.Low:
			
		    Shader.globalMaximumLOD = 250;	
			QualitySettings.antiAliasing = 0;
			break;
		case GfxQualitySettings.GfxQuality.Fallback:
			
		    Shader.globalMaximumLOD = 150;	
			QualitySettings.antiAliasing = 0;
			break;
			
			
		}
	}	
}
