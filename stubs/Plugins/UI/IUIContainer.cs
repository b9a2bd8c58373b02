// Stand-in for the sprite-based UI toolkit (EZ GUI style): IUIContainer, the mark of an object that holds controls (a panel).
public interface IUIContainer
{
}
