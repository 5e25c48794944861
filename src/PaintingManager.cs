/*
 * Remembers whether any touch happened during PAINTING; once set, the flag stays true.
 */
using UnityEngine;

public class PaintingManager : Singleton<PaintingManager>
{
    bool m_HasPainted;

    public bool HasPlayerPainted()
    {
        return m_HasPainted;
    }

    void Update()
    {
        if (Input.touchCount > 0 && Singleton<GameManager>.Instance.State == GameState.PAINTING)
        {
            m_HasPainted = true;
        }
    }
}
