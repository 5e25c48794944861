/// <summary>
/// A level's steps in play order; GameManager steps through them with State++.
/// </summary>
public enum GameState
{
    SHAPING,
    SMOOTHING,
    PAINTING,
    STENCIL,
    FINAL,
    NEXT
}
