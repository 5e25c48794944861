/// <summary>
/// The A/B tests this player is in, set on the scene's object.
/// </summary>
public class ABTestManager : Singleton<ABTestManager>
{
    public bool TestingPatterns;
    public bool TestingTapeStencil;
    public bool TestingAlphaTapeStencil;
}
