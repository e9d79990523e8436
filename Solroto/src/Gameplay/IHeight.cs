/*
 * Contract for objects exposing a readable and writable float height.
 */
namespace Solroto.Gameplay
{
    public interface IHeight
    {
        float Height { get; set; }
    }
}
