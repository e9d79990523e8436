namespace Solroto.Gameplay
{
    /// <summary>
    /// Lives only for part of a level: nodes, projectiles, decoys and the player.
    /// </summary>
    public interface ITransient
    {
    }
}
