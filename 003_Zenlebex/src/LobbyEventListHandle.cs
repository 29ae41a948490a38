/*
 * Attaches a click handler to one event list element in Start and removes it in OnDestroy; the
 * handler body is empty.
 */
using UnityEngine;

public class LobbyEventListHandle : MonoBehaviour
{
    public GameObject EventElementGameObject;

    private void Start()
    {
        UIEventListener.Get(EventElementGameObject).onClick += EventButtonOnClick;
    }

    private void OnDestroy()
    {
        UIEventListener.Get(EventElementGameObject).onClick -= EventButtonOnClick;
    }

    private void EventButtonOnClick(GameObject gameObject)
    {
    }
}
