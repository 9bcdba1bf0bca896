/*
 * Runs the main menu. On start it reads the tutorial preference and scans each save slot's binary
 * file. Each readable save fills its slot display, records its day in
 * SceneManagerStatic.saveSlotsDays, and may supply the audio volumes from the save with the
 * highest day. Continue, new game and slot selection all hand off the same way: they set fields on
 * SceneManagerStatic and load the "Loading" scene. Picking an older slot opens a popup first;
 * LoadPreviousGame then deletes saves with later days before loading.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour {

    /// <summary>
    /// Single instance set in Awake; any later MenuManager destroys its whole GameObject.
    /// </summary>
    public static MenuManager instance;

    public SoundManager soundManager;

    public Image selection;
    Tween selectionTween;

    public GameObject continueButton;
    public GameObject loadButton;
    public GameObject menuButtons;
    public GameObject savesHolder;

    public List<SaveSlot> saveSlots;
    public GameObject backButton;

    bool showTutorial = true;

    public OptionsManager options;

    public GameObject newGameWarningPopup;
    public GameObject latestSavePopup;

    int slotSelected;
    bool saveExist;

    public Toggle tutorialToggle;

    void Awake() {
        if (instance == null) {
            instance = this;
        } else {
            Destroy(gameObject);
        }
    }

    void Start() {
        // The default of 1 means the tutorial is shown when no preference has been stored yet.
        int tutorialSet = PlayerPrefs.GetInt("Tutorial", 1);
        showTutorial = tutorialSet == 1 ? true : false;
        tutorialToggle.isOn = showTutorial;
        GetSaves();
    }

    public void Continue() {
        // Picks the slot with the highest day; IndexOf returns the first match, so ties go to the
        // lower slot. Example: days [3,7,7] give max 7, index 1, slot 2 (slot numbers are
        // 1-based).
        int max = SceneManagerStatic.saveSlotsDays.Max();
        int index = SceneManagerStatic.saveSlotsDays.IndexOf(max);
        slotSelected = index + 1;
        LoadGame();
    }

    public void SelectNewGame() {
        // With any readable save present, starting over opens a warning popup instead of wiping
        // saves at once.
        if (saveExist) {
            newGameWarningPopup.SetActive(true);
        } else {
            NewGame();
        }
    }

    public void NewGame() {
        // Clears every slot file and zeroes its recorded day before the intro scene loads.
        DeleteAllSaves();
        SceneManagerStatic.newGame = true;
        SceneManagerStatic.sceneToLoad = "Intro";
        SceneManager.LoadScene("Loading");
    }

    public void ShowSaves() {
        if (saveExist) {
            HideSelection();
            SortSlots();
            menuButtons.SetActive(false);
            savesHolder.SetActive(true);
        }
    }

    /// <summary>
    /// Slot is 1-based. Only the slot marked as latest loads directly; any other slot is stored in
    /// slotSelected for LoadPreviousGame and shows the popup.
    /// </summary>
    public void SelectSlot(int slot) {
        if (CheckLatestSave(slot)) {
            slotSelected = slot;
            LoadGame();
        }
    }

    void LoadGame() {
        SceneManagerStatic.newGame = false;
        SceneManagerStatic.sceneToLoad = "Game";
        SceneManagerStatic.slotToLoad = slotSelected;
        SceneManager.LoadScene("Loading");
    }

    public void LoadPreviousGame() {
        // Saves dated after the chosen slot go before loading, so the chosen save becomes the
        // newest.
        DeleteNewerSaves();
        SceneManagerStatic.newGame = false;
        SceneManagerStatic.sceneToLoad = "Game";
        SceneManagerStatic.slotToLoad = slotSelected;
        SceneManager.LoadScene("Loading");
    }

    void GetSaves() {
        int maxDate = 0;
        for (int i = 0; i < saveSlots.Count; i++) {
            // Slot i is stored as SaveData_(i+1).gd, so file numbers match the 1-based slot
            // numbers.
            string saveDataPath = Application.persistentDataPath + "/SaveData_" + (i + 1) + ".gd";
            if (File.Exists(saveDataPath)) {
                //GET DATA
                BinaryFormatter bf = new BinaryFormatter();
                using FileStream file = File.Open(saveDataPath, FileMode.Open);
                SaveData saveData;
                try {
                    saveData = (SaveData)bf.Deserialize(file);
                } catch (SerializationException) {
                    // An unreadable save (corrupt, or from another version) is skipped: its slot
                    // shows no data and the scan goes on.
                    continue;
                }
                file.Close();
                saveExist = true;
                //SHOW DATA
                SceneManagerStatic.saveSlotsDays[i] = saveData.statsData.currentDay;
                saveSlots[i].UpdateSlot(saveData.statsData.currentDay, saveData.statsData.dungeonRank, saveData.statsData.currentEssence, saveData.statsData.currentSouls, saveData.statsData.currentGold, saveData.statsData.currentMagicStones);
                // Uses >= so that on equal days the later slot's volumes win, e.g. days 5 and 5
                // take slot 2's settings.
                if (saveData.statsData.currentDay >= maxDate) {
                    maxDate = saveData.statsData.currentDay;
                    SceneManagerStatic.musicVolume = saveData.statsData.musicVolume;
                    SceneManagerStatic.fxVolume = saveData.statsData.fxVolume;
                }
            }
        }
        //SHOW BUTTONS IF SAVE EXIST
        if (saveExist) {
            // Buttons are only switched on here; they stay in their scene state when no save was
            // read.
            continueButton.SetActive(true);
            loadButton.SetActive(true);
        }
    }

    void SortSlots() {
        List<SaveSlot> saveRank = new List<SaveSlot>(saveSlots);
        // Ascending by day; moving each to last sibling in turn leaves the highest day at the
        // bottom. Example: days 4,9,2 end ordered slot 3, slot 1, slot 2.
        saveRank.Sort(delegate(SaveSlot p1, SaveSlot p2) { return p1.currentDay.CompareTo(p2.currentDay); });

        for (int i = 0; i < saveRank.Count; i++) {
            saveRank[i].transform.SetAsLastSibling();
        }

        int max = SceneManagerStatic.saveSlotsDays.Max();
        int index = SceneManagerStatic.saveSlotsDays.IndexOf(max);
        // This mark is what CheckLatestSave tests, so ShowSaves must run before SelectSlot.
        saveSlots[index].latestSave.SetActive(true);
    }

    bool CheckLatestSave(int slot) {
        if (!saveSlots[slot - 1].latestSave.activeInHierarchy) {
            slotSelected = slot;
            ShowLatestSavePopup();
            return false;
        }
        return true;
    }

    void ShowLatestSavePopup() {
        latestSavePopup.SetActive(true);
        backButton.SetActive(false);
    }

    public void HideLatestSavePopup() {
        latestSavePopup.SetActive(false);
        backButton.SetActive(true);
    }

    void DeleteNewerSaves() {
        // Only strictly later days are deleted; saves on the same day as the chosen one are kept.
        int maxDate = saveSlots[slotSelected - 1].currentDay;
        for (int i = 0; i < saveSlots.Count; i++) {
            if (saveSlots[i].currentDay > maxDate) {
                string saveDataPath = Application.persistentDataPath + "/SaveData_" + (i + 1) + ".gd";
                File.Delete(saveDataPath);
                SceneManagerStatic.saveSlotsDays[i] = 0;
            }
        }
    }

    void DeleteAllSaves() {
        for (int i = 0; i < saveSlots.Count; i++) {
            string saveDataPath = Application.persistentDataPath + "/SaveData_" + (i + 1) + ".gd";
            File.Delete(saveDataPath);
            SceneManagerStatic.saveSlotsDays[i] = 0;
        }
    }

    public void ChangeSelection(RectTransform parent) { 
        // Passing false keeps the selection's local layout relative to its new parent.
        selection.rectTransform.SetParent(parent, false);
        // Stops any running fill so two tweens never drive fillAmount at once, then restarts it
        // from 0 to 1 over 0.5 s.
        selectionTween.Kill();
        selection.fillAmount = 0;
        selectionTween = selection.DOFillAmount(1, 0.5f)
                            .SetEase(Ease.OutQuad);
    }

    public void HideSelection() {
        selectionTween.Kill();
        selection.fillAmount = 0;
    }

    public void ToggleTutorial(bool value) {
        showTutorial = value;
        // Stored as 1 or 0, matching how Start reads the value back.
        PlayerPrefs.SetInt("Tutorial", showTutorial ? 1: 0);
        PlayerPrefs.Save();
    }

    public void Back() {
        savesHolder.SetActive(false);
        menuButtons.SetActive(true);
    }

    public void QuitGame() {
        Application.Quit();
    }
}
