using System;
using UnityEngine;

/// <summary>
/// Skips to the next level for a watched rewarded video.
/// </summary>
public class RVNextLevelButton : MonoBehaviour
{
    public static event Action OnNextLevelComplete;

    public void OnClick()
    {
        VoodooSauce.ShowRewardedVideo(OnRewardedVideo, "next_level");
    }

    void OnRewardedVideo(bool watched)
    {
        if (watched)
        {
            if (OnNextLevelComplete != null)
            {
                OnNextLevelComplete();
            }
        }
    }

    void OnDestroy()
    {
        OnNextLevelComplete = null;
    }
}
