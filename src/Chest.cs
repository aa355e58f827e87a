/*
 * Serializable value pairing a chest type with a locked flag.
 */
using System;

[Serializable]
public struct Chest
{
    public LoF.chestType type;
    public bool locked;
}
