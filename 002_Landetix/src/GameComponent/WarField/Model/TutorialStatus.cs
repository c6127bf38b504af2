namespace Landetix.GameComponent.WarField.Model
{
    /// <summary>
    /// チュートリアルフェーズ.
    /// </summary>
    public class TutorialStatus : ModelBase
    {
    }
}
