namespace Solroto.Gameplay
{
    /// <summary>
    /// Rides on the surface of Water.
    /// </summary>
    public interface IFloater
    {
    }
}
