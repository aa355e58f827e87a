/*
 * Resource kinds, from Key at 0 through LifeEssence at 7.
 */
using UnityEngine;

namespace LoF
{
    public enum resourceType
    {
    	Key,
    	Health,
    	Power,
    	Mana,
    	Karma,
        Point,
        Custom,
        LifeEssence
    }
}
