/*
 * Character selection tab that fills in one character's details. Init shows the title, the role
 * and the matching character card, then hands the current character to nested zone objects set in
 * the inspector. Those zones fill resource counts from the avatar script, power icons and charge
 * markers, and basic and special descriptions. Most localization keys end in the character enum's
 * integer value.
 */
using LoF;
using System.Collections.Generic;
using UnityEngine;
using System;


public class scr_CharacterSelection_Character : scr_CharacterSelection_Tab
{
    public UILabel roleLabel;
    public StartingRessourcesZone startingRessources;
    public StartingPowersZone startingMobility;
    public StartingPowersZone startingGlyph;
    public StartingSpecialsZone startingBasicAttack;
    public StartingSpecialsZone startingSpecials;

    public GameObject cardAeon;
    public GameObject cardBigMo;
    public GameObject cardMukai;
    public GameObject cardRasimov;

    [Serializable]
    public class StartingRessourcesZone
    {
        public UILabel healthCount;
        public UILabel keyCount;
        public UILabel powerCount;

        /// <summary>
        /// Shows starting health, key and power counts taken from that character's avatar script.
        /// </summary>
        public void InitCounts(CharacterEnum character)
        {
            healthCount.text = scr_GOList.Instance.avatarScripts[character].GetRealInitialHealth().ToString();
            keyCount.text = scr_GOList.Instance.avatarScripts[character].startingKey.ToString();
            powerCount.text = scr_GOList.Instance.avatarScripts[character].GetRealStaringPower().ToString();
        }
    }
    [Serializable]
    public class StartingPowersZone
    {
        public bool isMobility;
        /// <summary>
        /// Each entry's name is compared with the name passed to InitPower, which Init sets to the
        /// character enum name.
        /// </summary>
        public List<Power> possiblePowers;
        public Material mat;
        public Material outlineMat;
        public scr_UIGameObjectWrapper myWrapper;
        public Transform myIconParent;
        public GameObject myIcon;
        public UITable chargesTable;
        public List<GameObject> charges;
        public UILabel powerName;
        public UILabel powerDescription;

        /// <summary>
        /// Shows charges first to chargePerRoom from the mobility parameters, in both the mobility
        /// and the glyph zone. For example, chargePerRoom 2 with four charge objects activates the
        /// first two, and the table is repositioned. The description key prefix depends on
        /// isMobility.
        /// </summary>
        public void InitPower(CharacterEnum character, string name)
        {
            ChangePower(name);

            int countCharges = scr_GOList.Instance.avatarScripts[character].mobilityParameters.chargePerRoom;
            for (int i = 0; i < charges.Count; i++)
            {
                charges[i].SetActive((i < countCharges));
            }
            chargesTable.Reposition();

            powerDescription.text = Localization.Get((isMobility ? "CharacterDescription_ShadowWalkDescription_" : "CharacterDescription_GlyphDescription_") + (int)character);
        }

        private void ChangePower(string name)
        {
            // Any previous icon is destroyed before the new one is created.
            if (myIcon)
            {
                GameObject.Destroy(myIcon);
            }
            foreach (var power in possiblePowers)
            {
                if (power.name != name)
                    continue;

                // The mesh is spawned under myIconParent at unit scale on the UI layer, rendered
                // with the normal and outline materials.
                myIcon = (GameObject)GameObject.Instantiate(power.mesh, myIconParent.position, myIconParent.rotation);
                myIcon.transform.parent = myIconParent;
                myIcon.transform.localScale = Vector3.one;
                myIcon.layer = LayerMask.NameToLayer("UI");
                myIcon.GetComponent<Renderer>().materials = new Material[] { mat, outlineMat };

                powerName.text = Localization.Get(power.locKey);
                break;
            }

            // When myIcon tests false after the loop, the name is logged and the first listed
            // power is used if the list is not empty.
            if (!myIcon)
            {
                Debug.LogError("ERROR 11 : Cannot find Mesh for : " + name);
                if (possiblePowers.Count > 0)
                {
                    myIcon = (GameObject)GameObject.Instantiate(possiblePowers[0].mesh, myIconParent.position, myIconParent.rotation);
                    myIcon.transform.parent = myIconParent;
                    myIcon.transform.localScale = Vector3.one;
                    myIcon.layer = LayerMask.NameToLayer("UI");
                    myIcon.GetComponent<Renderer>().materials = new Material[] { mat, outlineMat };

                    powerName.text = Localization.Get(possiblePowers[0].locKey);
                }
            }



            // The wrapper refreshes its object list after the icon change.
            myWrapper.RefreshObjectList();
        }
    }
    [Serializable]
    public class StartingSpecialsZone
    {
        public bool isBasic;
        public UILabel description;
        public GameObject zone;

        /// <summary>
        /// Basic zones read one key. Other zones join keys "_0", "_1" and so on with newlines until
        /// a key is missing. For example, only _0 and _1 exist gives "text0\ntext1" with i = 2, and
        /// the zone shows. With no _0 key the text is empty and the zone is hidden.
        /// </summary>
        public void InitSpecials(CharacterEnum character)
        {
            if (isBasic)
            {
                description.text = Localization.Get("CharacterDescription_Basic_" + (int)character);
            }
            else
            {
                string fullDescription = string.Empty;
                int i = 0;
                while (Localization.Exists("CharacterDescription_" + (int)character + "_" + i))
                {
                    if (i != 0)
                    {
                        fullDescription += "\n";
                    }

                    fullDescription += Localization.Get("CharacterDescription_" + (int)character + "_" + i);

                    i++;
                }
                description.text = fullDescription;
                zone.SetActive((i > 0));
            }
        }
    }

    [Serializable]
    public struct Power
    {
        public string name;
        public string locKey;
        public GameObject mesh;
    }


    public override void SwitchToThis(CharacterEnum character, bool isFromLeft)
    {
        base.SwitchToThis(character, isFromLeft);
    }

    public override void Deselect(bool isLeft)
    {
        base.Deselect(isLeft);
    }

    public override void SwitchCharacter(CharacterEnum character)
    {
        base.SwitchCharacter(character);
    }

    public override void Init()
    {
        // base.Init runs first, and everything below reads _CurrCharacter after it.
        base.Init();

        titleLabel.text = Localization.Get("Character_" + (int)(_CurrCharacter));
        roleLabel.text = Localization.Get("CharacterRole_" + (int)(_CurrCharacter));

        // All cards are hidden, then only the card for one of the four listed characters is shown.
        // Any other value leaves all four hidden.
        cardAeon.SetActive(false);
        cardBigMo.SetActive(false);
        cardMukai.SetActive(false);
        cardRasimov.SetActive(false);
        switch (_CurrCharacter)
        {
            case LoF.CharacterEnum.Aeon:
                cardAeon.SetActive(true);
                break;
            case LoF.CharacterEnum.BigMo:
                cardBigMo.SetActive(true);
                break;
            case LoF.CharacterEnum.Mukai:
                cardMukai.SetActive(true);
                break;
            case LoF.CharacterEnum.Rasimov:
                cardRasimov.SetActive(true);
                break;
        }


        startingRessources.InitCounts(_CurrCharacter);
        startingMobility.InitPower(_CurrCharacter, _CurrCharacter.ToString());
        startingGlyph.InitPower(_CurrCharacter, _CurrCharacter.ToString());
        startingBasicAttack.InitSpecials(_CurrCharacter);
        startingSpecials.InitSpecials(_CurrCharacter);
    }
}
