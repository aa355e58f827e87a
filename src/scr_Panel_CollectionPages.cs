/*
 * A collection screen with tabbed sections, each pairing a panel with its tab button. The active
 * tab's button is disabled. The last opened section is stored under "LastCollectionSection"; Awake
 * loads it and Start opens it. Only Stats and ComingSoon can be opened, and the other sections
 * just log. The Stats section turns its stat entries into rows built from a prefab under a table,
 * and in debug mode it lists every global stat.
 */
using LoF;
using System.Collections.Generic;
using UnityEngine;

public class scr_Panel_CollectionPages : MonoBehaviour {

    /// <summary>
    /// Inspector value serves only as the fallback; Awake replaces it with the saved section.
    /// </summary>
    public SectionNames defaultStartingPanel = SectionNames.Stats;

    public enum SectionNames {
        Stats,
        Creatures,
        Glyphs,
        Codex,
        ComingSoon
    }

    [System.Serializable]
    public class StatsSection : CollectionSection {
        public UITable statsTable;
        public GameObject collectionStatPrefab;

        //for testing
        public bool debugAllStats;

        /// <summary>
        /// Entries of type scr_CollectionStat are replaced by live prefab instances in
        /// FillRealStats; in debug mode the whole list is destroyed on clear.
        /// </summary>
        public List<scr_CollectionStatItem> statList = new List<scr_CollectionStatItem>();
        /// <summary>
        /// Rows created by AddDebugStat; all are destroyed and the list emptied on every
        /// ClearSection.
        /// </summary>
        public List<scr_CollectionStatItem> statDebugList = new List<scr_CollectionStatItem>();

        public void FillRealStats() {
            for (int a = 0; a < statList.Count; a++) {
                if(statList[a] is scr_CollectionStat) {
                    // The list slot now points at the new instance, which takes the stat names and
                    // character of the original entry.
                    statList[a] = CreateStat((scr_CollectionStat)statList[a]);
                }
            }
        }
        private scr_CollectionStat CreateStat(scr_CollectionStat stat) {
            GameObject statObj = (GameObject)Instantiate(collectionStatPrefab, statsTable.transform.position, statsTable.transform.localRotation);
            statObj.transform.parent = statsTable.transform;
            statObj.transform.localScale = Vector3.one;

            scr_CollectionStat realStat = statObj.GetComponent<scr_CollectionStat>();
            realStat.internalStatName = stat.internalStatName;
            realStat.character = stat.character;
            return realStat;
        }

        public void FillWithAllStats() {
            List<string> allNames = new List<string>();
            List<scr_Stat> statistics = scr_StatsManager.Instance.statistics;
            for (int a = 0; a < statistics.Count; a++) {
                // Only global stats are listed; each of their names becomes a row, and
                // per-character stats become one row per character value.
                if (!statistics[a].global)
                    continue;

                allNames = statistics[a].GetNameList();
                for (int b = 0; b < allNames.Count; b++) {
                    Debug.Log(allNames[b]);
                    // Passes false so the table is not repositioned for each added row.
                    AddDebugStat(allNames[b], statistics[a].saveForIndividualCharacter, false);
                }
            }
        }

        public void AddDebugStat(string statName, bool perCharacter, bool repositionNow = true) {
            // Without a prefab, nothing is created.
            if (!collectionStatPrefab)
                return;

            if(perCharacter) {
                // Starts at -1, so one row is made for -1 and one for each character index.
                // Example: with QtyCharacters() returning 3, rows use values -1, 0, 1 and 2,
                // making four rows.
                for(int a = -1; a < scr_CharacterUtils.QtyCharacters(); a++) {
                    statDebugList.Add(CreateDebugStat(statName, (CharacterEnum)a));
                }
            }
            else {
                statDebugList.Add(CreateDebugStat(statName));
            }

            if (repositionNow)
                statsTable.Reposition();
        }

        private scr_CollectionStat CreateDebugStat(string statName, CharacterEnum character) {
            scr_CollectionStat debugStat = CreateDebugStat(statName);
            debugStat.character = character;
            return debugStat;
        }

        private scr_CollectionStat CreateDebugStat(string statName) {
            GameObject debugStatObj = (GameObject)Instantiate(collectionStatPrefab, statsTable.transform.position, statsTable.transform.localRotation);
            debugStatObj.transform.parent = statsTable.transform;
            debugStatObj.transform.localScale = Vector3.one;

            scr_CollectionStat debugStat = debugStatObj.GetComponent<scr_CollectionStat>();
            // The name is appended to whatever list the prefab instance already holds.
            debugStat.internalStatName.Add(statName);
            return debugStat;
        }

        public override void ClearSection() {
            // The base call destroys the section's dynamic content; then debug rows are always
            // removed and stat rows only in debug mode.
            base.ClearSection();

            for (int a = 0; a < statDebugList.Count; a++) {
                Destroy(statDebugList[a].gameObject);
            }
            statDebugList.Clear();

            if (debugAllStats) {
                for (int a = 0; a < statList.Count; a++) {
                    Destroy(statList[a].gameObject);
                }
                statList.Clear();
            }
        }
    }

    [System.Serializable]
    public class CreatureSection : CollectionSection {

    }

    [System.Serializable]
    public class GlyphSection : CollectionSection {

    }

    [System.Serializable]
    public class CodexSection : CollectionSection {

    }

    [System.Serializable]
    public class ComingSoonSection : CollectionSection {

    }

    [System.Serializable]
    public class CollectionSection {
        public GameObject panel;
        public UIButton button;
        public Transform contentDummy;
        public GameObject contentPrefab;

        /// <summary>
        /// Set only by CreateContent, and only when a content prefab is assigned.
        /// </summary>
        public GameObject dynamicContent { get; set; }

        public void CreateContent() {
            if (contentPrefab) {
                dynamicContent = (GameObject)Instantiate(contentPrefab, contentDummy.position, contentDummy.localRotation);
                dynamicContent.transform.parent = contentDummy;
                dynamicContent.transform.localScale = Vector3.one;
            }
        }

        public void SetSectionActive(bool active) {
            panel.SetActive(active);
            // Disabling the active tab's button keeps the open section from being selected again.
            button.enabled = !active;
        }

        public virtual void ClearSection() {
            // Content is destroyed only when a prefab exists, matching the cases where
            // CreateContent made it.
            if (contentPrefab) {
                Destroy(dynamicContent);
                dynamicContent = null;
            }
        }
    }

    public StatsSection statsSection;
    public CreatureSection creaturesSection;
    public GlyphSection glyphsSection;
    public CodexSection codexSection;
    public ComingSoonSection comingSoonSection;

    // Use this for initialization
    void Awake() {
        // The saved int is cast straight to a section; the inspector value is used when nothing is
        // saved.
        defaultStartingPanel = (SectionNames)scr_SaveManager.instance.GetInt("LastCollectionSection", (int)defaultStartingPanel, true);
    }

    void OnEnable() {

    }

    void Start() {
        // Goes through the same toggle methods as the tab buttons, so it is subject to their
        // button lock.
        SetShownPanel(defaultStartingPanel);
    }

    void OnDisable() {

    }

    // Update is called once per frame
    void Update() {
    }

    private void SetShownPanel(SectionNames targetSection) {
        // Creatures, Glyphs and Codex only log, and the panel state is not changed for them.
        switch (targetSection) {
            case SectionNames.Stats:
                ToggleStats();
                break;
            case SectionNames.Creatures:
                Debug.Log(targetSection + " is not yet implemented!");
                break;
            case SectionNames.Glyphs:
                Debug.Log(targetSection + " is not yet implemented!");

                break;
            case SectionNames.Codex:
                Debug.Log(targetSection + " is not yet implemented!");

                break;
            case SectionNames.ComingSoon:
                ToggleComingSoon();
                break;
            default:
                Debug.Log(targetSection + " is not yet implemented!");

                break;
        }

        //save our last section
        scr_SaveManager.instance.SetInt("LastCollectionSection", (int)targetSection, true);
    }

    /// <summary>
    /// Every section is hidden and its button enabled again before one section is activated.
    /// </summary>
    private void ResetPanelState() {
        //hide all and unselect all 
        statsSection.SetSectionActive(false);
        if (statsSection.dynamicContent)
            Destroy(statsSection.dynamicContent);

        creaturesSection.SetSectionActive(false);
        if (creaturesSection.dynamicContent)
            Destroy(creaturesSection.dynamicContent);

        glyphsSection.SetSectionActive(false);
        if (glyphsSection.dynamicContent)
            Destroy(glyphsSection.dynamicContent);

        codexSection.SetSectionActive(false);
        if (codexSection.dynamicContent)
            Destroy(codexSection.dynamicContent);

        comingSoonSection.SetSectionActive(false);
        if (comingSoonSection.dynamicContent)
            Destroy(comingSoonSection.dynamicContent);
    }

    public void ToggleStats() {
        if (!scr_PanelManager.Instance.LockButtons())
            return;

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);
        ResetPanelState();
        // Stored on each open so the next Awake reopens this section.
        scr_SaveManager.instance.SetInt("LastCollectionSection", (int)SectionNames.Stats, true);

        //Stats are permanent, only clear/update features need to live
        statsSection.ClearSection();

        statsSection.SetSectionActive(true);
        // In debug mode every global stat is listed again after the clear above removed the
        // previous rows.
        if (statsSection.debugAllStats) {
            statsSection.FillWithAllStats();
        }
    }

    public void ToggleComingSoon() {
        if (!scr_PanelManager.Instance.LockButtons())
            return;

        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);

        // Shares the reset-and-save sequence with ToggleStats but has no content to rebuild.
        ResetPanelState();
        scr_SaveManager.instance.SetInt("LastCollectionSection", (int)SectionNames.ComingSoon, true);
        comingSoonSection.SetSectionActive(true);
    }

    public void BackButton() {
        if (!scr_PanelManager.Instance.LockButtons())
            return;
        // In a Demo build the back button does nothing.
        if (scr_GameManager.Instance.buildType == buildTypeEnum.Demo)
            return;

        //audio
        LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuBack, false);

        // Resets the avatar to Aeon before leaving character selection.
        scr_GOList.Instance.SetAvatar(CharacterEnum.Aeon);
        scr_PanelManager.Instance.DeletePanel("CharacterSelection", true);

        // Reuses the title screen panel when one exists; otherwise asks the game manager to assign
        // it.
        if (!scr_PanelManager.Instance.GetPanel("TitleScreen"))
            scr_GameManager.Instance.AssignTitleScreen(false);
        else
            scr_PanelManager.Instance.GetOrAddPanel("TitleScreen");
    }

}
