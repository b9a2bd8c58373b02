/*
 * Fills the victory screen: shows mastery performance as a truncated percentage and plays star
 * animations for the reached mastery level.
 */
using UnityEngine;

public class VictoryFeedbackController : MonoBehaviour
{
	public SpriteText _defenceRateLabel;
	public PackedSprite[] _stars;

	public void Init(ResultVictoryData data)
	{
		// The int cast truncates, so 0.876 shows as 87%.
		_defenceRateLabel.Text = ((int)(data.MasteryPerformance * 100.0f)) + "%";

		foreach (PackedSprite star in _stars)
		{
			star.gameObject.active = true;
		}

		// LevelOne to LevelThree play one to three stars, so _stars needs at least three entries;
		// any other level activates the stars but plays none.
		if (data.MasteryLevel == WorldMapActData.CombatData.EventMasteryLevel.LevelOne)
		{
			_stars[0].PlayAnim(0);
		}
		else if (data.MasteryLevel == WorldMapActData.CombatData.EventMasteryLevel.LevelTwo)
		{
			_stars[0].PlayAnim(0);
			_stars[1].PlayAnim(0);
		}
		else if (data.MasteryLevel == WorldMapActData.CombatData.EventMasteryLevel.LevelThree)
		{
			_stars[0].PlayAnim(0);
			_stars[1].PlayAnim(0);
			_stars[2].PlayAnim(0);
		}
	}
}
