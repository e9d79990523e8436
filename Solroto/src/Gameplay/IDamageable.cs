/*
 * Damage categories, plus the contract for objects that take damage and hold a life value.
 */
namespace Solroto.Gameplay
{
    public enum DamageType
    {
        Nothing,
        Explosive,
        Crushing,
        Fire,
        Drill,
        EcsBeam,
        InstantDeath,
    }

    public interface IDamageable
    {
        void Damage(int amount, DamageType type);
        int Life { get; set; }
    }
}
