/*
 * Data record that pairs an aptitude category with a power name and a category string, plus flags
 * for a boss-gift or permanent-buff source; the constructor only copies its arguments.
 */
using UnityEngine;

public class PendingPower
{
    public LoF.aptitudeCategoryEnum upgradeType;
    public string powerName;
    public string powerCategory;
    public bool fromBossGift;
    public bool fromPermBuff;

    public PendingPower(LoF.aptitudeCategoryEnum upgradeTypeArg, string powerNameArg, string powercategory, bool fromBossGift, bool fromPermBuff)
    {
        upgradeType = upgradeTypeArg;
        powerName = powerNameArg;
        powerCategory = powercategory;

        this.fromBossGift = fromBossGift;
        this.fromPermBuff = fromPermBuff;
    }
}
