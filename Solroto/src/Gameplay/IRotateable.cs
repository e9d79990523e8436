/*
 * Contract for objects exposing a readable and writable float angle.
 */
namespace Solroto.Gameplay
{
    public interface IRotateable
    {
        float Angle { get; set; }
    }
}
