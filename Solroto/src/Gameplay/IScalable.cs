/*
 * Contract for objects exposing a readable and writable float magnitude.
 */
namespace Solroto.Gameplay
{
    public interface IScalable
    {
        float Magnitude { get; set; }
    }
}
