// Stand-in for the sprite-based UI toolkit (EZ GUI style): IUIListObject, an item a UIScrollList holds.
public interface IUIListObject : IUIObject
{
}
