/*
 * Life-cycle states of a soldier: dead, shooting or idle.
 */
namespace Solroto.Gameplay
{
    public enum SoldierState
    {
        Dead,
        Shooting,
        Idle,
    };
}
