// Stand-in for the sprite-based UI toolkit (EZ GUI style): EZAnimation, the kinds of animation a transition is made of (nothing moves headless).
public class EZAnimation
{
	public enum ANIM_MODE
	{
		FromTo
	}

	public enum ANIM_TYPE
	{
		Translate,
		TranslateScreen
	}
}
