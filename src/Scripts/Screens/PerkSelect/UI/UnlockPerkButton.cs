/*
 * Deactivates its whole object hierarchy on every enable after Active has been set to false.
 */
using UnityEngine;

public class UnlockPerkButton : MonoBehaviour
{
    private bool _active = true;
    public bool Active
    {
        set
        {
            _active = value;
        }
    }

    private void OnEnable ()
    {
	    if (_active == false)
        {
            gameObject.SetActiveRecursively(false);
        }
    }
}
