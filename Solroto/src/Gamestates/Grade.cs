/*
 * Level result grades, plus values for unplayed levels and defeated bosses.
 */
using Solroto.Gameplay;
using Microsoft.Xna.Framework;

namespace Solroto.Gamestates
{
    public enum Grade
    {
        NotPlayed = -1,
        A = 0,
        B,
        C,
        D,
        F,
        BossDefeated,
    }

}
