// The host's part: the items' prefabs: the thumbnail an item shows on a card, a reward panel or a popup.
using UnityEngine;

public static partial class Prefabs
{
	public const string ItemThumb = "ItemThumb";

	static void Items()
	{
		Register(ItemThumb, delegate
		{
			GameObject thumb = Scenes.Child(null, ItemThumb, Vector3.zero);
			thumb.AddComponent<SimpleSprite>();
			return thumb;
		});
	}
}
