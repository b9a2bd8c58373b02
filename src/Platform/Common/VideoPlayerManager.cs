/**
 * Video playback (intro and cinematic videos). No video plays in this build, so no video was
 * skipped.
 */
public class VideoPlayerManager
{
	// the instance
	private static VideoPlayerManager _instance;
	
	// share of the last video that was skipped, 0 to 1
	private float _skippedPercentage = 0f;
	
	/**
	 * Gets the video player manager.
	 */
	public static VideoPlayerManager Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new VideoPlayerManager();
			}
			
			return _instance;
		}
	}
	
	/**
	 * Gets the share (0 to 1) of the last video that the player skipped.
	 */
	public float SkippedPercentage
	{
		get
		{
			return _skippedPercentage;
		}
	}
}
