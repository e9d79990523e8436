/*
 * Two acceleration modes: Normal and InverseVelocity.
 */
namespace Solroto.Graphics
{
    public enum AccelMode
    {
        Normal,
        InverseVelocity,
    }
}
