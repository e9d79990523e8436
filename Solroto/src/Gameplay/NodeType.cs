using System;

namespace Solroto.Gameplay
{
    /// <summary>
    /// Enum to hold all possible node powerup types
    /// </summary>
    public enum NodeType
    {
        Invalid = -1,
        Boost,
        Rocket,
        Decoy,
        Dash,
        Drill,
        Water,
        Wind,
        Gravity,
        Grenade,

        /// <summary>
        /// Kept last so it gives the number of valid node types.
        /// </summary>
        Count,
    }
}
