/*
 * Counts culled meshes and collisions; the constructor zeroes both through Reset, and ToString
 * prints one count per line, separated by Environment.NewLine.
 */
using System;

namespace Solroto.Utility
{
    // this class is for queries, stats, etc.  used internally by the framework
    //
    public class Stats
    {
        public Stats()
        {
            this.Reset();
        }

        /// <summary>
        /// Called by the constructor and available to zero the counts again between measurements.
        /// </summary>
        public void Reset()
        {
            CulledMeshes = 0;
            Collisions = 0;
        }

        public int CulledMeshes
        {
            get;
            set;
        }

        public int Collisions
        {
            get;
            set;
        }        

        public override string ToString()
        {
            string stats = "Culled meshes = " + CulledMeshes + Environment.NewLine +
                "Collisions = " + Collisions;

            return stats;
        }
    }
}
