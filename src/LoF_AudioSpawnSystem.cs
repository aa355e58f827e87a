/*
 * Chooses which enemies in a spawned group announce themselves with their spawn sound and plays
 * those sounds one after another. If the group holds a mini-boss, only that enemy is chosen; when
 * scr_GameManager.levelIndex is 6, the shared boss spawn sound plays at once instead. Otherwise a
 * weighted lottery picks up to amountOfSpawnSfxAllowed entries. The chosen sounds play through a
 * coroutine run on LoF_AudioManager, because this plain class cannot start one itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class LoF_AudioSpawnSystem
{
    public int amountOfSpawnSfxAllowed;

    public int gruntType_TicketAmount = 1;
    public int soldierType_TicketAmount = 3;
    public int sergeantType_TicketAmount = 5;
    public float delaiBeforeFireFirstSpawnSfx = 1f;
    public float delaiBetweenEachSpawnSfx = 1f;

    public void MakeNmeSpawnSfx(List<scr_NmeMain> nmesList)
    {
        scr_NmeMain miniBoss = CheckIfMiniBossExist(nmesList);
        List<scr_NmeMain> nmesToSpawnSfx = new List<scr_NmeMain>();

        if (miniBoss == null)
        {
            List<scr_NmeMain> ticketsList = BuildTicketList(nmesList);

            int rndIndex = 0;

            // Each draw removes only one ticket, so an enemy with several tickets can be drawn
            // more than once. One grunt and one sergeant give 6 tickets, and the sergeant wins a
            // draw 5 times in 6; with two draws the sergeant may play twice. Once the tickets run
            // out, further draws add nothing.
            for (int i = 0; i < amountOfSpawnSfxAllowed; i++)
            {
                rndIndex = Random.Range(0, ticketsList.Count);

                if (ticketsList.Count > 0)
                {
                    nmesToSpawnSfx.Add(ticketsList[rndIndex]);
                    ticketsList.RemoveAt(rndIndex);
                }
            }
        }
        else
        {
            if (scr_GameManager.levelIndex == 6)
            {
                LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.gameplayElements.bossSpawn);
            }
            else
            {
                nmesToSpawnSfx.Add(miniBoss);
            }
        }

        if (nmesToSpawnSfx.Count > 0)
        {
            LoF_AudioManager.Instance.StartCoroutine(FireSpawnSFX(nmesToSpawnSfx));
        }

    }

    List<scr_NmeMain> BuildTicketList(List<scr_NmeMain> nmesList)
    {
        List<scr_NmeMain> output = new List<scr_NmeMain>();

        for (int i = 0; i < nmesList.Count; i++)
        {
            int ticketAmount = 0;

            // Creature types without a case here get no tickets and are never picked.
            switch (nmesList[i].generalParameters.creatureType)
            {
                case LoF.creatureTypeEnum.grunt:
                    ticketAmount = gruntType_TicketAmount;
                    break;
                case LoF.creatureTypeEnum.soldier:
                    ticketAmount = soldierType_TicketAmount;
                    break;
                case LoF.creatureTypeEnum.sergeant:
                    ticketAmount = sergeantType_TicketAmount;
                    break;
            }

            for (int ii = 0; ii < ticketAmount; ii++)
            {
                output.Add(nmesList[i]);
            }
        }

        return output;
    }

    scr_NmeMain CheckIfMiniBossExist(List<scr_NmeMain> nmesList)
    {
        for (int i = 0; i < nmesList.Count; i++)
        {
            // Only the first mini-boss in the list is returned.
            if (nmesList[i].generalParameters.creatureType == LoF.creatureTypeEnum.miniboss)
                return nmesList[i];
        }

        return null;
    }

    IEnumerator FireSpawnSFX(List<scr_NmeMain> nmesToSpawnSfx)
    {
        yield return new WaitForSeconds(delaiBeforeFireFirstSpawnSfx);

        for (int i = 0; i < nmesToSpawnSfx.Count; i++)
        {
            LoF_AudioUtilities.PlaySFX(nmesToSpawnSfx[i].audioParams.spawn);

            yield return new WaitForSeconds(delaiBetweenEachSpawnSfx);
        }
    }
}
