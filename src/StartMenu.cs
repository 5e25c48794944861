using System;
using UnityEngine;

public class StartMenu : MonoBehaviour
{
    public static event Action EventOnClosed;

    /// <summary>
    /// The play button: hides the menu and starts the game.
    /// </summary>
    public void Close()
    {
        gameObject.SetActive(false);
        if (EventOnClosed != null)
        {
            EventOnClosed();
        }
    }

    void OnDestroy()
    {
        EventOnClosed = null;
    }
}
