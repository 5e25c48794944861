/*
 * Runs one level as a state machine and keeps the saved level number. NextState and CheckFSABTests
 * move State forward, and the State setter raises a static event for each stage that subscribers
 * react to. A level replay or a chosen sprite overrides which level and shape are shown, and both
 * also block writes to the saved level. Level completion raises the saved level. Restart reloads
 * the active scene, and OnDestroy clears every static event so handlers from the old scene are not
 * kept. Touch handlers log the hierarchy path and component types of whatever a touch hits,
 * sharing the depth and names buffer.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;
using UnityEngine.EventSystems;
using System.Text;

public class GameManager : Singleton<GameManager>
{
    [Serializable]
    public struct Reference
    {
        public Camera SiloueteCam;
    }

    [SerializeField]
    int debugLevel = -1;

    public Reference reference;
    public Sprite[] shapes;

    AnalyticsManager m_AnalyticsManager; 
    ABTestManager m_AbTestManager;

    public bool IsReplaying
    {
        // replayedLevel uses -1 to mean "not replaying", so any other value, including 0, counts
        // as a replay.
        get { return replayedLevel != -1; }
    }

    int replayedLevel = -1;

    public const string LevelStr = "Level";

    public int Level
    {
        get
        {
            if (IsReplaying)
            {
                return replayedLevel;
            }

            // The saved level defaults to 0 when nothing has been stored yet.
            return PlayerPrefs.GetInt(LevelStr, 0);
        }
        set
        {
            // While replaying, or while a chosen sprite is shown, writes are dropped silently.
            // This means completing or restarting such a level never changes the saved progress.
            if (IsReplaying || _currentSpecificShape != null)
            {
                return;
            }

            PlayerPrefs.SetInt(LevelStr, value);
        }
    }

    public Sprite CurrentSprite
    {
        get
        {
            if(_currentSpecificShape == null){
                // The shapes cycle by level number. For example, Level 7 with 3 shapes gives index
                // 7 % 3 = 1.
                return shapes[Level % shapes.Length];
            }

            return _currentSpecificShape;
        }
    }

    Sprite _currentSpecificShape;

    public bool WasFinalForced
    {
        get;
        private set;
    }

    bool wasLevelCompleted;

    public static event Action EventOnSmooting;
    public static event Action EventOnPainting;
    public static event Action EventOnStencil;
    public static event Action EventOnFinalForced;
    public static event Action EventOnPaintingEnd;
    public static event Action EventOnFinal;
    public static event Action EventOnReset;
    public static event Action EventOnNextLevel;
    public static event Action EventOnReplayingLevel;
    public static event Action EventOnSpecificShape;
    public static event Action EventOnStartGame;
    GameState m_State;

    public GameState State
    {
        get { return m_State; }
        private set
        {
            // Any assignment made while the current state is PAINTING raises EventOnPaintingEnd
            // first, including an assignment of PAINTING again.
            if (m_State == GameState.PAINTING)
            {
                if (EventOnPaintingEnd != null)
                {
                    EventOnPaintingEnd();
                }
            }

            if (value == GameState.STENCIL)
            {
                if (!Singleton<PaintingManager>.Instance.HasPlayerPainted())
                {
                    // If the player has not painted, the stencil stage is skipped by moving to the
                    // next GameState value.
                    value++;
                }
            }

            m_State = value;
            DebugUtil.Log("======================    " + m_State);
            switch (m_State)
            {
                case GameState.SMOOTHING:

                    // Losing wood during shaping ends the level early. The state is forced to
                    // FINAL and jumps into the FINAL case, so EventOnSmooting is never raised and
                    // EventOnFinalForced fires before EventOnFinal.
                    if (Singleton<ShapeAnalys>.Instance.IsPlayerLoostWood())
                    {
                        WasFinalForced = true;
                        m_State = GameState.FINAL;
                        goto case GameState.FINAL;
                    }
    
                    if (EventOnSmooting != null)
                    {
                        EventOnSmooting();
                    }
                    break;

                case GameState.PAINTING:
                    
                    if (EventOnPainting != null)
                    {
                        EventOnPainting();
                    }
                    break;

                case GameState.STENCIL:
                  
                    if (EventOnStencil != null)
                    {
                        EventOnStencil();
                    }
                    break;

                case GameState.NEXT:
                    
                    if (EventOnNextLevel != null)
                    {
                        EventOnNextLevel();
                    }

                    // When TestingPatterns is set, NEXT only raises its event and leaves the
                    // restart to other code.
                    if (!Singleton<ABTestManager>.Instance.TestingPatterns)
                    {
                        Restart();
                    }
                   
                    break;

                case GameState.FINAL:
                    
                    if (WasFinalForced)
                    {
                        if (EventOnFinalForced != null)
                        {
                            EventOnFinalForced();
                        }
                    }

                    if (EventOnFinal != null)
                    {
                        EventOnFinal();
                    }
                    break;

                default:
                    break;
            }
        }
    }


    public bool IsPause{ get; set; }

    int depth;
    string[] names;
    protected override void Awake()
    {
        base.Awake();
        depth = 0;
        // The path buffer holds up to 64 transform names. depth counts how many of them are
        // currently in use.
        names = new string[64];
        Application.targetFrameRate = 60;
        
        ShapeAnalys.EventOnLevelCompleted += OnLevelCompleted;
        m_AnalyticsManager = Singleton<AnalyticsManager>.Instance;
        m_AbTestManager = Singleton<ABTestManager>.Instance;

        StartMenu.EventOnClosed += () =>
        {
            if (EventOnStartGame != null)
            {
                EventOnStartGame();
            }
        };
        

    }

    void Start()
    {
        // Level completion can come from either ShapeAnalys or this button, and both run
        // OnLevelCompleted.
        RVNextLevelButton.OnNextLevelComplete += OnLevelCompleted;

        VoodooSauce.HideCrossPromo();

        var pushObj = GameObject.Find("CanvasCrossPromo/PushHotItem");
        if(pushObj != null)
            pushObj.transform.localPosition = new Vector2(1000,1000);
    }

    /// <summary>
    /// Pressing D saves debugLevel, once set (not negative), as the level and reloads the scene;
    /// this has no effect while replaying or on a chosen shape.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.D) && debugLevel >= 0)
        {
            Level = debugLevel;
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        int count = Input.touchCount;
        for (int i = 0; i < count; i++)
        {
            var touch = Input.GetTouch(i);

            if (touch.phase == TouchPhase.Began)
            {
                dumpTouch(touch.position);
                dumpTouchByEventSystem(touch.position);
            }
        }
    }

    void dumpTouch(Vector3 pos)
    {
        Debug.Log( "触发点击");
        DebugUtil.Log( "触发点击");
        var localPosition = Camera.main.ScreenToWorldPoint(pos);

        // Only 2D colliders under the touch point are found, so objects without one are not logged
        // here.
        Collider2D col = Physics2D.OverlapPoint(new Vector2(localPosition.x, localPosition.y));
        if (col != null)
        {
            BuildPathArray(col.transform);
            DumpComponent(col.transform);
        }
    }

    /**
     * This returns the path starting from the top of the tree.
     * 
     * E.g. "/Frontend/SideNav/Documentation/Json/Newtonsoft"
     */
    
    private string buildPath()
    {
        var sb = new System.Text.StringBuilder();

        // Each used name gets a leading slash. For names A, B, C with depth 3, the result is
        // "/A/B/C".
        for (int i = 0; i < depth; i++) {
            sb.Append("/");
            sb.Append(names[i]);
        }

        return sb.ToString();
    }

    private void DumpComponent(Transform transform)
    {
        String path = buildPath();
        var sb = new System.Text.StringBuilder();
        sb.Append(path);
        Component[] components = transform.GetComponents<Component>();

        for (int i=0; i< components.Length; i++){
            sb.Append("\n");
            sb.Append(components[i].GetType());
        }
        Debug.Log(sb.ToString());
        DebugUtil.Log(sb.ToString());
    }

    public void DumpGameObject(Transform transform)
    {
        // The names buffer acts as a stack during the recursion. Each call pushes its own name,
        // and the decrement at the end pops it, so buildPath shows the full path of the object
        // being dumped.
        names[depth] = transform.name;
        depth++;
       

        DumpComponent(transform);
        // Every visited object is given a BoxCollider2D, which makes it findable by the
        // OverlapPoint query in dumpTouch.
        transform.gameObject.AddComponent<BoxCollider2D>();

        for (int i=0; i<transform.childCount; i++)
            DumpGameObject(transform.GetChild(i));
        
        depth--;
    }

    string BuildPathByParent(Transform transform){
        return "";
    }

    void BuildPathArray(Transform transform)
    {
        // Two passes are used. The first counts the ancestors, and the second writes names from
        // the leaf back to the root. For C under B under A, depth is 3, then names[2]=C,
        // names[1]=B, names[0]=A.
        depth = 0;
        var tmp = transform;
        while(tmp!=null){
            depth++;
            tmp = tmp.parent;
        }

        tmp = transform;
        for(var i=depth; i>0; i--){
            names[i-1] = tmp.name;
            tmp = tmp.parent;
        }
    }

    void dumpTouchByEventSystem(Vector3 pos)
    {
        PointerEventData data = new PointerEventData(EventSystem.current);
        data.position = pos;

        var raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(data, raycastResults);
        if (raycastResults.Count > 0)
        {
            string des = "";
            // The results are walked from last to first. Each one rebuilds the shared path buffer
            // before its components are dumped, so the buffer ends holding the path of the first
            // result.
            for (int i = raycastResults.Count - 1; i >= 0; i--)
            {
                des += raycastResults[i].gameObject.name + "-";
                BuildPathArray(raycastResults[i].gameObject.transform);
                DumpComponent(raycastResults[i].gameObject.transform);
            }
            DebugUtil.Log(des);
        }
    }


    private void OnLevelCompleted()
    {
        wasLevelCompleted = true;
        // The saved level is raised as soon as a level is completed, before the player moves on.
        // RestartButton relies on this flag to undo the increment.
        Level++;
    }

    public void CheckFSABTests()
    {
        // The interstitial placement tag depends on the current stage. NextState is passed as the
        // callback, and the shaping tag is used only from level 3 upward. Any other stage advances
        // right away with no ad.
        if (Level >= 3 && State == GameState.SHAPING)
        {
            VoodooSauce.ShowInterstitial(NextState, false, "level_win");
        }
        else
        {
            if (State == GameState.SMOOTHING)
            {
                VoodooSauce.ShowInterstitial(NextState, false, "game_win");
            }
            else
            {
                if (State == GameState.PAINTING)
                {
                    VoodooSauce.ShowInterstitial(NextState, false, "activity_win");
                }
                else
                {
                    NextState();
                }
            }
        }
    }

    public void NextState()
    {
        // On boss levels below FINAL, the increment is handed to BossLevelManager as a callback,
        // so State changes only when that manager calls back.
        if (Singleton<BossLevelManager>.Instance.IsBossLevel && State < GameState.FINAL)
        {
            Singleton<BossLevelManager>.Instance.NextStep(() => State++);
        }
        else 
        {
            if (State == GameState.PAINTING)
            {
                // Under either tape-stencil test, Next during painting advances the stencil step
                // instead, until the last step is reached.
                if (!Singleton<StencilTextureManager>.Instance.IsOnLastStep)
                {
                    if (Singleton<ABTestManager>.Instance.TestingTapeStencil ||
                        Singleton<ABTestManager>.Instance.TestingAlphaTapeStencil)
                    {
                        Singleton<StencilTextureManager>.Instance.OnNextStepClicked();
                        return;
                    }
                }
            }

            // Incrementing goes through the State setter, so the setter's skip and force rules
            // apply here too.
            State++;
        }

    }

    public void RestartButton()
    {

        if (wasLevelCompleted)
        {
            // Restarting after a completion undoes the increment from OnLevelCompleted, so the
            // same level loads again. Like any Level write, it is ignored while replaying or while
            // a chosen sprite is shown.
            Level--;
        }

        TrackRestartButtonClicked();
        Restart();
    }

    public void ReplayLevel(int level)
    {
        // Choosing the saved level ends the replay instead of starting one, so progress writes
        // work again.
        if (level == PlayerPrefs.GetInt(LevelStr, 0))
        {
            replayedLevel = -1;
        }
        else
        {
            replayedLevel = level;
        }

        if (EventOnReplayingLevel != null)
        {
            EventOnReplayingLevel();
        }
    }

    public void DrawSpecialShape(Sprite shape)
    {
        // A non-null sprite overrides CurrentSprite and blocks Level writes. Passing null returns
        // to the level's own shape.
        _currentSpecificShape = shape;

        if (EventOnSpecificShape != null)
        {
            EventOnSpecificShape();
        }
    }

    public void Restart()
    {
        if (EventOnReset != null)
        {
            // EventOnReset is raised before the scene reloads, while current subscribers are still
            // attached.
            EventOnReset();
        }

        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    private void TrackRestartButtonClicked()
    {
        m_AnalyticsManager.AddNewEvent("RestartOnCompleted", wasLevelCompleted);
        m_AnalyticsManager.SendEvent("RestartButtonClicked");
    }

    private void OnApplicationQuit()
    {
        TrackPlayerStateOnQuit();
    }

    private void TrackPlayerStateOnQuit()
    {
        m_AnalyticsManager.AddNewEvent("OnQuitPlayerState", m_State.ToString());
        m_AnalyticsManager.SendEvent("OnQuit");
    }

    void OnDestroy()
    {
        // These events are static and outlive this instance across scene reloads. Clearing all of
        // them drops handlers held by objects from the unloaded scene.
        EventOnSmooting = null;
        EventOnPainting = null;
        EventOnFinal = null;
        EventOnPaintingEnd = null;
        EventOnReset = null;
        EventOnNextLevel = null;
        EventOnFinalForced = null;
        EventOnSpecificShape = null;
        EventOnReplayingLevel = null;
        EventOnStencil = null;
        EventOnStartGame = null;
    }
}
