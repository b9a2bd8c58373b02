// Stand-in for the sprite-based UI toolkit (EZ GUI style): UIButton3D, a button made of a 3D object.
public class UIButton3D : ControlBase
{
}
