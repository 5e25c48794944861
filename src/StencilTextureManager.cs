/// <summary>
/// Walks the tape stencil's steps, one a Next click.
/// </summary>
public class StencilTextureManager : Singleton<StencilTextureManager>
{
    public int StepCount = 3;

    int m_Step;

    public bool IsOnLastStep
    {
        get { return m_Step >= StepCount - 1; }
    }

    public void OnNextStepClicked()
    {
        m_Step++;
    }
}
