namespace Solroto.Gameplay
{
    /// <summary>
    /// Can be pushed by the wind.
    /// </summary>
    public interface IBlowable
    {
    }
}
