// Stand-in for the sprite-based UI toolkit (EZ GUI style): IControl, the mark of a control that takes input.
public interface IControl
{
}
