/*
 * Declares one class in the Gameplay namespace, and that class has no members.
 */
namespace Solroto.Gameplay
{
    /// <summary>
    /// With no access modifier, this class is internal and visible only inside its own assembly.
    /// </summary>
    class IBurnable
    {
    }
}
