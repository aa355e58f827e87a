/*
 * Handles buying a skill offered on the boss rune panel. One click records analytics and stats,
 * activates the power, spawns a purchase effect, then updates the talent tree for the skill's
 * category before closing the panel. The tree update marks the bought node's direct children
 * purchasable. On the first purchase in a category it also raises up to two nodes from other
 * branches to tier 2. A static flag blocks a second purchase until any instance is enabled again.
 */
using UnityEngine;
using System.Collections.Generic;
using LoF;

public class scr_BossRuneSkill : MonoBehaviour
{
    public scr_Panel_BossRuneFound myPanel;

    public UISprite skillIcon;
    public UILabel skillNameLabel;
    public UILabel skillDescriptionLabel;
    public scr_Power skill { get; set; }
    public aptitudeCategoryEnum skillType { get; set; }
    public scr_PowerManager powerManagerRef { get; set; }

    public UIButton button;
    public GameObject boughtFXPrefab;
    public GameObject boughtFXDummy;

    /// <summary>
    /// Static, so it is shared by every instance: one purchase locks all buttons until some
    /// instance's OnEnable clears it.
    /// </summary>
    static bool _Activated;

    void OnEnable()
    {
        _Activated = false;
    }
    public void UpgradeButton()
    {
        if (_Activated)
            return;

        // Set before any other work, so repeated clicks during this call or before the panel
        // closes do nothing.
        _Activated = true;

        scr_Analytic.Instance.BuyPower(skill.internalName);

        scr_StatsManager.Instance.AddStat("SpecificUpgradePurchased_" + skill.internalName, 1);
        scr_StatsManager.Instance.AddStat("UpgradePurchased", 1);

        powerManagerRef.SetActive(skill, true, false);

        NGUITools.AddChild(boughtFXDummy, boughtFXPrefab);

        bool treeValidation = false;
        bool isFirstBought = false;

        // Each category plays its own sound, records whether this is the first skill ever bought
        // in it, and updates that category's node dictionary; any other category skips the tree
        // update, so treeValidation stays false.
        switch(skillType)
        {
            case aptitudeCategoryEnum.Passive:
                {
                    LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.upgradeScreen_BuySkill_Passive, false);
                    if (!TalentTreeManager.Instance.hasBoughtPassiveSkill)
                    {
                        TalentTreeManager.Instance.hasBoughtPassiveSkill = true;
                        isFirstBought = true;
                    }
                    treeValidation = UpdateNodeIfInTree(ref TalentTreeManager.Instance.newPassiveNodeDict, powerManagerRef.PowerDict, isFirstBought);
                    scr_StatsManager.Instance.AddStat("SpecificUpgradePurchased_Passive", 1);
                }
                break;
            case aptitudeCategoryEnum.BasicAttack:
                {
                    LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.upgradeScreen_BuySkill_Attack, false);
                    if (!TalentTreeManager.Instance.hasBoughtAttackSkill)
                    {
                        TalentTreeManager.Instance.hasBoughtAttackSkill = true;
                        isFirstBought = true;
                    }
                    treeValidation = UpdateNodeIfInTree(ref TalentTreeManager.Instance.newAttackNodeDict, powerManagerRef.PowerDict, isFirstBought);
                    scr_StatsManager.Instance.AddStat("SpecificUpgradePurchased_Attack", 1);
                }
                break;
            case aptitudeCategoryEnum.Mobility:
                {
                    LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.upgradeScreen_BuySkill_Mobility, false);
                    if (!TalentTreeManager.Instance.hasBoughtMobilitySkill)
                    {
                        TalentTreeManager.Instance.hasBoughtMobilitySkill = true;
                        isFirstBought = true;
                    }
                    treeValidation = UpdateNodeIfInTree(ref TalentTreeManager.Instance.newMobilityNodeDict, powerManagerRef.PowerDict, isFirstBought);
                    scr_StatsManager.Instance.AddStat("SpecificUpgradePurchased_Mobility", 1);
                }
                break;
        }

        if(!treeValidation)
        {
            Debug.Log("Power not found in trees, status not updated...");
        }

        myPanel.OkButtonClick();
    }

    //Returns true if the Power is in the tree, false if not
    private bool UpdateNodeIfInTree(ref Dictionary<int, SkillNode> skillNodeDict, Dictionary<string, scr_Power> powers, bool isFirstBought)
    {
        bool returnBool = false;
        scr_Power tempPower = null;
        SkillNode firstNodeTaken = null;
        List<SkillNode> firstTwoNodesFromBranch = new List<SkillNode>();
        // The first pass finds the bought skill's node. A tier-0 power there promotes all inactive
        // tier-0 powers to tier 1. On a first purchase the branch root is recorded: the node
        // itself if it has no parents, otherwise its last parent.
        foreach (SkillNode node in skillNodeDict.Values)
        {
            if (node.powerInternalName == skill.internalName)
            {
                returnBool = true;
                if (node.CurrentPower.tier == 0)
                {
                    ResetTier0Skills();
                }
                if (isFirstBought)
                {
                    if (node.parentList.Count == 0)
                    {
                        firstNodeTaken = node;
                    }
                    else
                    {
                        firstNodeTaken = skillNodeDict[node.parentList[node.parentList.Count - 1]];
                    }
                }
                // A parentless node below tier 2 becomes the recorded root even when this is not
                // the first purchase, though the root is only read when isFirstBought is true.
                if (node.parentList.Count == 0)
                {
                    if (powers[node.powerInternalName].tier < 2)
                    {
                        firstNodeTaken = node;
                    }
                }
                break;
            }
        }
        // The second pass makes children whose first parent is the bought skill Purchasable,
        // unless they are Unavailable, Locked or Active. On a first purchase, every node not made
        // purchasable here is considered as a tier-2 candidate.
        foreach (SkillNode node in skillNodeDict.Values)
        {
            // Indexing powers throws if a node names a power missing from the dictionary.
            tempPower = powers[node.powerInternalName];
            if (node.parentList.Count > 0 && skillNodeDict[node.parentList[0]].powerInternalName == skill.internalName && tempPower.currentStatus != aptitudeStateEnum.Unavailable && tempPower.currentStatus != aptitudeStateEnum.Locked && tempPower.currentStatus != aptitudeStateEnum.Active)
            {
                tempPower.currentStatus = aptitudeStateEnum.Purchasable;
            }
            else if (isFirstBought)
            {
                // Nodes in the same branch as the first node taken are skipped, so the tier-2
                // picks come from other branches; a skill bought from outside the tree took no
                // branch, so every branch is open.
                if (firstNodeTaken == null || (node.parentList.Count == 0 ? node.id : node.parentList[node.parentList.Count - 1]) != firstNodeTaken.id)
                {
                    if (CheckIfInFirst2SkillFromBranch(skillNodeDict, node))
                    {
                        firstTwoNodesFromBranch.Add(node);
                    }
                }
            }
        }
        if (isFirstBought)
        {
            // At most two candidates are promoted, taken in the order the dictionary enumerated
            // them.
            for (int i = 0; i < 2 && i < firstTwoNodesFromBranch.Count; i++)
            {
                skillNodeDict[firstTwoNodesFromBranch[i].id].CurrentPower.SetTier(2);
            }
        }
        return returnBool;
    }
    /// <summary>
    /// Promotes every inactive tier-0 power in the attack, passive and mobility lists to tier 1.
    /// </summary>
    private void ResetTier0Skills()
    {
        foreach (scr_Power power in scr_PowerInfoManager.instance.attack.GetAllPower())
        {
            if (power.tier == 0 && power.IsActive == false)
            {
                power.SetTier(1);
            }
        }
        foreach (scr_Power power in scr_PowerInfoManager.instance.passive.GetAllPower())
        {
            if (power.tier == 0 && power.IsActive == false)
            {
                power.SetTier(1);
            }
        }
        foreach (scr_Power power in scr_PowerInfoManager.instance.mobility.GetAllPower())
        {
            if (power.tier == 0 && power.IsActive == false)
            {
                power.SetTier(1);
            }
        }
    }
    /// <summary>
    /// Accepts a node that is inactive, at tier 1 or below, and has at most one inactive parent,
    /// none of them above tier 1; active parents are ignored. Example: parents A (active) and B
    /// (inactive, tier 1) give a count of 1, so true; two inactive tier-1 parents reach 2, so
    /// false.
    /// </summary>
    private bool CheckIfInFirst2SkillFromBranch(Dictionary<int, SkillNode> skillNodeDict, SkillNode node)
    {
        if (skillNodeDict[node.id].CurrentPower.IsActive)
        {
            return false;
        }
        if (skillNodeDict[node.id].CurrentPower.tier > 1)
        {
            return false;
        }
        int tier2branchCount = 0;
        for (int i = 0; i < node.parentList.Count; i++)
        {
            if (skillNodeDict[node.parentList[i]].CurrentPower.IsActive)
            {
                continue;
            }
            if (skillNodeDict[node.parentList[i]].CurrentPower.tier > 1)
            {
                return false;
            }
            tier2branchCount++;
            if (tier2branchCount > 1)
            {
                return false;
            }
        }
        return true;
    }
}
