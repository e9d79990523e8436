/*
 * Distinguishes ordinary levels from boss-fight levels.
 */
namespace Solroto.Gameplay
{
    public enum LevelType
    {
        Normal,
        BossFight,
    };
}
