using System;
using UnityEngine;

/// <summary>
/// Every BossLevelInterval-th level is a boss level: before each step moves on, the boss plays
/// its own step for BossStepSeconds.
/// </summary>
public class BossLevelManager : Singleton<BossLevelManager>
{
    public int BossLevelInterval = 5;
    public float BossStepSeconds = 2;

    Action m_OnStepDone;
    float m_StepTime;

    public bool IsBossLevel
    {
        get { return (Singleton<GameManager>.Instance.Level + 1) % BossLevelInterval == 0; }
    }

    public void NextStep(Action onStepDone)
    {
        DebugUtil.Log("Boss step");
        m_OnStepDone = onStepDone;
        m_StepTime = 0;
    }

    void Update()
    {
        if (m_OnStepDone == null)
        {
            return;
        }

        m_StepTime += Time.deltaTime;
        if (m_StepTime >= BossStepSeconds)
        {
            Action onStepDone = m_OnStepDone;
            m_OnStepDone = null;
            onStepDone();
        }
    }
}
