/*
 * Links an object to its GameState and a string object ID.
 */
namespace Solroto
{
    public interface IGameObject
    {
        Solroto.Gameplay.GameState GameState { get; set; }
        string ObjectID { get; set; }
    }
}
