using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Loads scene 1 in the background and shows a counter that rises at most 1% per frame, activating
/// the scene only at 100%.
/// </summary>
public class GameplaySceneLoader : MonoBehaviour
{
    #region Inspector Vars
    public Text processView;
    #endregion
    #region Private Vars
    private AsyncOperation op = null;
    private int displayProgress;
    private int toProgress;
    private bool isPlay=false;
    #endregion

    // Use this for initialization
    void Start()
    {
        StartLoadGame();
    }

    public void StartLoadGame()
    {
        //异步加载
        op = SceneManager.LoadSceneAsync(1);
        isPlay = true;
        //false不允许进行场景切换
        op.allowSceneActivation = false;
    }
    // Update is called once per frame
    void Update()
    {

        if (isPlay)
        {
            // Unity reports progress up to 0.9 while loading under held activation; the counter
            // follows it, e.g. 0.45 gives a target of 45.
            if (op.progress < 0.9f)
            {
                this.toProgress = (int)(op.progress * 100);

                if (this.displayProgress < this.toProgress)
                {
                    ++this.displayProgress;
                    SetLoadingPercentage(this.displayProgress);
                }
            }
            else
            {
                //0.9 - 1 数值之间并不连续  0.9直接1
                this.toProgress = 100;

                // Once the load holds at 0.9 the target is 100, and the counter climbs one step per
                // frame to it; activation is released exactly when it reaches 100.
                if (this.displayProgress < this.toProgress)
                {
                    ++this.displayProgress;
                    SetLoadingPercentage(this.displayProgress);
                    if (this.displayProgress == 100)
                    {
                        op.allowSceneActivation = true;
                    }
                }
            }
        }

    }


    public void SetLoadingPercentage(float v)
    {

        this.processView.text = string.Format("正在加载中{0}%", v);

    }
}
