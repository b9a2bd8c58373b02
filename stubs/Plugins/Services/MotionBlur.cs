// Stand-in for the Standard Assets image effect MotionBlur (a camera component). Nothing is drawn here;
// it keeps its state: enabled and blurAmount.
using UnityEngine;

public class MotionBlur : MonoBehaviour
{
	public float blurAmount;
}
