// Stand-in for the sprite-based UI toolkit (EZ GUI style): EZInputDelegate, the handler a control calls with each input event it gets.
public delegate void EZInputDelegate(ref POINTER_INFO ptr);
