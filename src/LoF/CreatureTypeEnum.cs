/*
 * Creature ranks from grunt at 0 up to miniboss, plus ally at 4.
 */
namespace LoF
{
    public enum creatureTypeEnum
    {
        grunt,
        soldier,
        sergeant,
        miniboss,
        ally
    }
}
