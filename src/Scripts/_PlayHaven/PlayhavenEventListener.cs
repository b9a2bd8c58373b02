/*
 * Three private handlers each take a Hashtable and write its hashCode entry to the Unity log,
 * labelled as a request success, a request failure or a content failure.
 */
using UnityEngine;
using System.Collections;

public class PlayhavenEventListener : MonoBehaviour
{
    private void requestDidSucceedEvent(Hashtable param)
    {
        Debug.Log("requestDidSucceedEvent: " + param["hashCode"]);
    }

    private void requestDidFailEvent(Hashtable param)
    {
        Debug.Log("requestDidFailEvent: " + param["hashCode"]);
    }

    private void contentDidFailEvent(Hashtable param)
    {
        Debug.Log("contentDidFailEvent: " + param["hashCode"]);
    }
}
