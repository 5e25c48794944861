using System;
using UnityEngine;

/// <summary>
/// The knife cuts while the player touches the wood during shaping; cutting more than MaxCut
/// loses the wood. A level that reaches FINAL without being forced there is completed.
/// </summary>
public class ShapeAnalys : Singleton<ShapeAnalys>
{
    public int CutPerFrame = 1;
    public int MaxCut = 30;

    int m_Cut;

    public static event Action EventOnLevelCompleted;

    public bool IsPlayerLoostWood()
    {
        return m_Cut > MaxCut;
    }

    void Start()
    {
        GameManager.EventOnFinal += OnFinal;
    }

    void Update()
    {
        if (Input.touchCount > 0 && Singleton<GameManager>.Instance.State == GameState.SHAPING)
        {
            m_Cut += CutPerFrame;
        }
    }

    void OnFinal()
    {
        if (!Singleton<GameManager>.Instance.WasFinalForced)
        {
            if (EventOnLevelCompleted != null)
            {
                EventOnLevelCompleted();
            }
        }
    }

    void OnDestroy()
    {
        EventOnLevelCompleted = null;
    }
}
