/*
 * Two blend options: Alpha and Additive.
 */
namespace Solroto.Graphics
{
    public enum BlendMode
    {
        Alpha,
        Additive,
    }
}
