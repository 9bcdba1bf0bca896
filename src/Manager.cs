/*
 * Central scene singleton that holds references to the sub-managers and UI panels and drives the
 * day cycle. StartDay moves from the build phase into battle by raising game speed, starting music
 * and monsters, and counting the day; EndDay reverses that, resets monsters and traps, and saves
 * if CheckOpenEntrance returns false. SetTimeScale is where game speed, physics step, DOTween
 * speed and the speed buttons are set together. The popup methods share two tween fields, so
 * starting one popup animation first completes the previous one. AttackKingdom carries this
 * object, the camera canvas, sound and party objects into the LastBattle scene, and the ending
 * methods destroy them again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.AI;

public class Manager : MonoBehaviour
{

    public enum MagicElements
    {
        None,
        Fire,
        Ice,
        Wind,
        Earth,
        Lightning,
        Water,
        Holy,
        Dark
    }

    /// <summary>
    /// The numeric order matters: F is 0 and S is 6, and MapManager casts the dungeon rank to int
    /// to index its sprite lists.
    /// </summary>
    public enum Ranks
    {
        F,
        E,
        D,
        C,
        B,
        A,
        S
    }

    /// <summary>
    /// Set by the first Manager to wake; any later Manager destroys its own GameObject and leaves
    /// this reference unchanged.
    /// </summary>
    public static Manager instance;

    public bool inEditMode;
    public bool dayStarted;
    private bool paused = false;
    public bool inEnding = false;
    public bool gameOver = false;
    public GameOver gameOverHolder;
    public bool inCutscene = false;
    public Editor editor;
    public List<Button> gameSpeeds;
    /// <summary>
    /// Speed saved at the end of a day so the next StartDay resumes it; it is a float because it is
    /// copied from Time.timeScale.
    /// </summary>
    private float lastGameSpeed = 1;
    public Stats stats;
    public RectTransform resources;
    public Console console;
    public DungeonRankUp dungeonRankUp;
    public CanvasGroup objetive;
    public ResearchTree researchTree;
    public Raids raids;
    public TransmutatorInfo transmutatorInfo;
    public MagicInfuserInfo magicInfuserInfo;
    public TravelingMerchant travelingMerchant;
    public int currentDay;
    public Text currentDayText;
    public Text currentDayUIText;
    public Image mouseIcon;

    public PathsManager pathsManager;
    public CoreManager coreManager;
    public MonstersManager monstersManager;
    public PartyManager partyManager;
    public TrapsManager trapsManager;
    public TreasureChestManager treasureChestManager;
    public BuildingsManager buildingsManager;
    public StatusEffectManager statusEffectManager;
    public SkillsManager skillsManager;
    public MapManager mapManager;
    public TutorialManager tutorialManager;
    public SoundManager soundManager;
    public OptionsManager optionsManager;
    public SaveManager saveManager;

    public GameObject tilesHolder;
    public List<Tile> tiles;
    public int maxMonstersInTile;
    public Expansion dungeonExpansion;
    public CameraScript mainCamera;
    public CanvasScaler canvasOverlayScaler;
    public Canvas canvasCamera;
    public DamageNumber damageNumberPrefab;
    public MultipleSelection multipleSelection;
    public Ranks unlocksMagic = Ranks.D;
    public List<Sprite> magicElementsSprites;
    public List<Material> magicElementsMaterials;
    public NavMeshSurface surface;

    private Tween popupFadeTween;
    private Tween popupScaleTween;

    public Dictionary<Ranks, int> threatLevels = new Dictionary<Ranks, int>
    {
        { Ranks.F, 0 },
        { Ranks.E, 300 },
        { Ranks.D, 1000 },
        { Ranks.C, 3000 },
        { Ranks.B, 5000 },
        { Ranks.A, 7000 },
        { Ranks.S, 10000 },
    };

    public Dictionary<Ranks, int> ranksExperience = new Dictionary<Ranks, int>
    {
        { Ranks.F, 0 },
        { Ranks.E, 10 },
        { Ranks.D, 20 },
        { Ranks.C, 40 },
        { Ranks.B, 60 },
        { Ranks.A, 100 },
        { Ranks.S, 150 },
    };

    /// <summary>
    /// Each element beats exactly one other: the first six form a cycle (Fire beats Ice, Ice beats
    /// Wind, and so on until Water beats Fire), and Holy and Dark beat each other. None has no key.
    /// </summary>
    public Dictionary<MagicElements, MagicElements> magicElementsStrongAgainst = new Dictionary<MagicElements, MagicElements>
    {
        { MagicElements.Fire, MagicElements.Ice },
        { MagicElements.Ice, MagicElements.Wind },
        { MagicElements.Wind, MagicElements.Earth },
        { MagicElements.Earth, MagicElements.Lightning },
        { MagicElements.Lightning, MagicElements.Water },
        { MagicElements.Water, MagicElements.Fire },
        { MagicElements.Holy, MagicElements.Dark},
        { MagicElements.Dark, MagicElements.Holy},

    };

    public Dictionary<MagicElements, Color> magicElementsColors = new Dictionary<MagicElements, Color>
    {
        { MagicElements.Fire, Color.red },
        { MagicElements.Ice, Color.cyan },
        { MagicElements.Wind, Color.white },
        { MagicElements.Earth, Color.green },
        { MagicElements.Lightning, Color.yellow },
        { MagicElements.Water, Color.cyan },
        { MagicElements.Holy, Color.yellow },
        { MagicElements.Dark, Color.magenta },

    };

    /// <summary>
    /// Projectiles still alive when a day ends are destroyed and the list is cleared in EndDay.
    /// </summary>
    public List<GameObject> projectiles;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // Use this for initialization
    private void Start()
    {
        // Tile indices must exist before the save is applied. LoadGame runs 0.1 seconds later, and
        // the true argument makes the delay ignore the time scale.
        CalculateMatrix();

        DOVirtual.DelayedCall(0.1f, saveManager.LoadGame, true);
    }

    private void CalculateMatrix()
    {
        // Tiles are ordered by name using string comparison, not numeric comparison, so "Tile10"
        // sorts before "Tile2".
        tiles.Sort((Tile p1, Tile p2) => p1.name.CompareTo(p2.name));

        for (int i = 0; i < tiles.Count; i++)
        {
            Tile tile = tiles[i];

            // Converts the tile's local position to grid indices on a 3.75-unit spacing, with z
            // decreasing downward by row. For example, z = 0 and x = 0 give row 4 and column 8,
            // while z = -3.75 and x = 7.5 give row 5 and column 10. Rounding absorbs float drift.
            tile.index_row = Mathf.RoundToInt(4 - tile.transform.localPosition.z / 3.75f);
            tile.index_col = Mathf.RoundToInt(8 + tile.transform.localPosition.x / 3.75f);
        }

        // Expansion tiles get indices from the same formula, so they line up with the existing
        // grid.
        for (int i = 0; i < dungeonExpansion.availableExpansions.Count; i++)
        {
            Tile tile = dungeonExpansion.availableExpansions[i];

            tile.index_row = Mathf.RoundToInt(4 - tile.transform.localPosition.z / 3.75f);
            tile.index_col = Mathf.RoundToInt(8 + tile.transform.localPosition.x / 3.75f);
        }
    }

    public void OpenResearchTree()
    {
        // The research tree can only be opened between days.
        if (dayStarted)
        {
            return;
        }

        HideInfos();
        editor.buttons.gameObject.SetActive(false);
        editor.HideEditor(false);
        editor.ShowTabs();
        editor.CloseEditor(false);
        HideResources();

        researchTree.canvas.gameObject.SetActive(true);
        researchTree.overlay.SetActive(true);
        // The camera canvas is hidden while the research tree is open.
        canvasCamera.gameObject.SetActive(false);
    }

    public void StartDay()
    {
        if (dayStarted)
        {
            return;
        }

        dayStarted = true;
        // dayStarted must already be true here, because SetTimeScale rejects speeds above 1
        // between days. The int cast truncates, and a saved speed of 0 falls back to 1.
        SetTimeScale((int)lastGameSpeed > 0 ? (int)lastGameSpeed : 1);
        soundManager.PlayFxSound(37);
        soundManager.PlayBattleMusic();
        editor.HideTiles();
        tilesHolder.SetActive(true);
        skillsManager.ShowSkills();
        monstersManager.SnapToInitPosition();
        monstersManager.StartMonsters();
        monstersManager.monsterInfo.ShowButtons(false);
        monstersManager.multipleMonstersInfo.ShowButtons(false);
        trapsManager.trapInfo.ShowButtons(false);
        buildingsManager.HideCrowNestsInfos();

        // Entrance NavMesh agents are turned off for the battle and turned back on in EndDay.
        for (int i = 0; i < pathsManager.dungeonEntrancesOpened.Count; i++)
        {
            pathsManager.dungeonEntrancesOpened[i].agent.enabled = false;
        }

        // The counter is incremented before it is shown, so a counter starting at 0 shows "DAY 1".
        currentDay += 1;
        currentDayText.text = "DAY " + currentDay;
        currentDayUIText.text = "DAY " + currentDay;
        currentDayText.gameObject.SetActive(true);

        // The banner stays for 2 seconds and fades over 1 second. It is then hidden and its color
        // reset to opaque white, so the next day's banner appears at full alpha.
        currentDayText.DOFade(0, 1).SetDelay(2).OnComplete(() =>
        {
            currentDayText.gameObject.SetActive(false);
            currentDayText.color = Color.white;
        });
    }

    public void EndDay()
    {
        if (!dayStarted)
        {
            return;
        }

        // Once the game is over, the end-of-day steps are skipped entirely.
        if (gameOver)
        {
            return;
        }

        // The current speed must be read before SetTimeScale(1) overwrites it. A paused speed of 0
        // is stored as 1.
        lastGameSpeed = Time.timeScale > 0 ? Time.timeScale : 1;
        SetTimeScale(1);
        soundManager.FinishBattleMusic();
        dayStarted = false;
        skillsManager.HideSkills(true);
        monstersManager.ResetMonsters();
        monstersManager.monsterInfo.ShowButtons(true);
        monstersManager.multipleMonstersInfo.ShowButtons(true);
        trapsManager.trapInfo.ShowButtons(true);
        coreManager.core.DayFinished();

        for (int i = 0; i < pathsManager.dungeonEntrancesOpened.Count; i++)
        {
            pathsManager.dungeonEntrancesOpened[i].agent.enabled = true;
        }

        // Threat is recalculated and the game saved only when CheckOpenEntrance returns false. The
        // save runs 0.1 seconds later, unscaled.
        if (!pathsManager.CheckOpenEntrance())
        {
            stats.CalculateThreatValue();
            DOVirtual.DelayedCall(0.1f, saveManager.SaveGame, true);
        }

        travelingMerchant.CheckIfMerchantArrived();

        trapsManager.ResetTraps();

        raids.EndOfDay();

        skillsManager.UpdateAllCooldowns();

        buildingsManager.CheckCrowNests();

        //Destroy projectiles that are left
        for (int i = 0; i < projectiles.Count; i++)
        {
            Destroy(projectiles[i]);
        }
        projectiles.Clear();

        // Exact day matches are checked after the counter has advanced, so each achievement is
        // requested only at the end of day 30, 60 or 100.
        if (currentDay == 30)
        {
            UnlockAchievement("achievement_07");
        }
        else if (currentDay == 60)
        {
            UnlockAchievement("achievement_08");
        }
        else if (currentDay == 100)
        {
            UnlockAchievement("achievement_09");
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException for None, because None has no key in the table.
    /// </summary>
    public MagicElements GetMagicElementStrongAgainst(MagicElements magicElement)
    {
        return magicElementsStrongAgainst[magicElement];
    }

    /// <summary>
    /// Reverse lookup that finds the element that beats the given one; for example, Ice returns
    /// Fire. For None nothing matches, so the default pair is returned and its Key is None (enum
    /// value 0).
    /// </summary>
    public MagicElements GetMagicElementWeakAgainst(MagicElements magicElement)
    {
        return magicElementsStrongAgainst.FirstOrDefault(x => x.Value == magicElement).Key;
    }

    public Ranks GetNextRank(Ranks rank)
    {
        switch (rank)
        {
            case Ranks.F:
                return Ranks.E;
            case Ranks.E:
                return Ranks.D;
            case Ranks.D:
                return Ranks.C;
            case Ranks.C:
                return Ranks.B;
            case Ranks.B:
                return Ranks.A;
            case Ranks.A:
                return Ranks.S;
            case Ranks.S:
                // S is the top rank and maps to itself, and any value outside the enum also falls
                // through to S.
                return Ranks.S;
        }

        return Ranks.S;
    }

    public void SetTimeScale(int timeScale)
    {
        if (gameOver)
        {
            return;
        }

        // Between days only 0 (pause) and 1 pass this guard.
        if (!dayStarted && timeScale > 1)
        {
            return;
        }

        if (inCutscene)
        {
            return;
        }

        Time.timeScale = timeScale;
        // Scaling the fixed step keeps the number of physics steps per real second constant; for
        // example, speed 2 gives a 0.04-second step.
        Time.fixedDeltaTime = 0.02f * timeScale;

        // On pause DOTween keeps its previous global speed. The popups still animate because their
        // show tweens ignore Unity's time scale.
        if (timeScale > 0)
        {
            DOTween.timeScale = timeScale;
        }

        // Button i is highlighted for speed i + 1, so a speed of 0 highlights none.
        for (int i = 0; i < gameSpeeds.Count; i++)
        {
            if (timeScale == i + 1)
            {
                gameSpeeds[i].image.color = new Color32(255, 143, 0, 255);
            }
            else
            {
                gameSpeeds[i].image.color = Color.white;
            }
        }
    }

    public void SetTimeScaleWithSound(int timeScale)
    {
        if (gameOver)
        {
            return;
        }

        // Stricter than SetTimeScale: between days any value other than 1 is rejected, including
        // 0.
        if (!dayStarted && timeScale != 1)
        {
            return;
        }

        if (inCutscene)
        {
            return;
        }

        if (timeScale != Time.timeScale)
        {
            // The true flag is passed when the new speed is higher than the current one.
            soundManager.PlayGameSpeedFxSound(timeScale > Time.timeScale);
        }

        SetTimeScale(timeScale);
    }

    private void Pause()
    {
        // paused flips and the popup toggles even when SetTimeScale ignores the call. Unpausing
        // always returns to speed 1, not to the speed used before pausing.
        paused = !paused;

        if (paused)
        {
            SetTimeScale(0);
            ShowPopupAnimation(optionsManager.pause);
        }
        else
        {
            SetTimeScale(1);
            HidePopupAnimation(optionsManager.pause);
        }
    }

    public void SetMouseIcon(Image icon)
    {
        mouseIcon.sprite = icon.sprite;
        mouseIcon.gameObject.SetActive(true);
    }

    public void SetMouseIcon(Sprite icon)
    {
        mouseIcon.sprite = icon;
        mouseIcon.gameObject.SetActive(true);
    }

    public void HideMouseIcon()
    {
        mouseIcon.gameObject.SetActive(false);
    }

    private void Update()
    {
        // During the ending sequence all keyboard and mouse handling stops.
        if (inEnding)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Pause();
            return;
        }

        if (inEditMode)
        {
            if (mouseIcon.gameObject.activeInHierarchy)
            {
                // Keeps the icon 15 pixels right of and 20 pixels below the cursor.
                mouseIcon.transform.position = new Vector3(Input.mousePosition.x + 15f, Input.mousePosition.y - 20f, Input.mousePosition.z);
            }
        }
        else
        {
            if (!inEditMode)
            {
                if (Input.GetKeyDown(KeyCode.Alpha1))
                {
                    SetTimeScaleWithSound(1);
                }
                else if (Input.GetKeyDown(KeyCode.Alpha2))
                {
                    SetTimeScaleWithSound(2);
                }
                else if (Input.GetKeyDown(KeyCode.Alpha3))
                {
                    SetTimeScaleWithSound(3);
                }
            }

            if (!dayStarted)
            {
                // Clicks over UI elements do not start a drag selection.
                if (EventSystem.current.IsPointerOverGameObject())
                {
                    return;
                }

                // A drag selection starts only in the build phase, on a left click, and only if
                // one is not already open.
                if (!multipleSelection.gameObject.activeInHierarchy && Input.GetMouseButtonDown(0))
                {
                    multipleSelection.SetInitPos(Input.mousePosition);
                    multipleSelection.gameObject.SetActive(true);
                }
            }
        }
    }

    public void HideInfos()
    {
        monstersManager.monsterInfo.HideInfo();
        coreManager.coreInfo.HideInfo();
        treasureChestManager.treasureChestInfo.HideInfo();
        partyManager.adventurerInfo.HideInfo();
        trapsManager.trapInfo.HideInfo();
        buildingsManager.buildingInfo.HideInfo();
        transmutatorInfo.HideInfo();
        travelingMerchant.info.gameObject.SetActive(false);
        raids.Close();
        researchTree.Close();
    }

    public void HideAll()
    {
        // Used by GameOver to clear the screen before the game-over panel is shown.
        HideInfos();
        HideMouseIcon();
        skillsManager.skillsHolder.gameObject.SetActive(false);
        editor.HideButtons(true);
        editor.HideEditor(true);
        editor.ShowTabs();
        editor.CloseEditor(false);
        HideResources();
        tutorialManager.tutorialHolder.SetActive(false);
    }

    public void ShowResources(bool ease = true)
    {
        resources.gameObject.SetActive(true);

        float delay = 0;

        // With ease false the duration is 0, so the panel snaps into place after the 0.2-second
        // delay. With ease true it slides in over 0.3 seconds after that delay.
        if (ease)
        {
            delay = 0.3f;
        }

        resources.DOAnchorPosY(0, delay).SetDelay(0.2f).SetEase(Ease.OutQuad);
    }

    public void HideResources()
    {
        resources.gameObject.SetActive(false);
    }

    public void ShowObjective()
    {
        // The popup opens 0.3 seconds later, unscaled.
        DOVirtual.DelayedCall(0.3f, () => { ShowPopupAnimation(objetive); }, true);
    }

    public void HideObjective()
    {
        HidePopupAnimation(objetive);
    }

    public void ShowPopupAnimation(CanvasGroup group)
    {
        // Popups are suppressed while a save is loading.
        if (saveManager.isLoading)
        {
            return;
        }

        // Killing with complete set to true jumps the previous tweens to their end state and runs
        // their OnComplete. If the previous tween was hiding this same group, its deactivation
        // happens before the SetActive(true) below re-enables it.
        popupFadeTween.Kill(true);
        popupScaleTween.Kill(true);
        group.alpha = 0;
        group.transform.localScale = Vector3.one;
        group.gameObject.SetActive(true);
        // SetUpdate(true) lets the show animation run while the time scale is 0. The scale starts
        // at 1 and overshoots to 1.1 with OutBack.
        popupFadeTween = group.DOFade(1, 0.1f).SetUpdate(true);
        popupScaleTween = group.transform.DOScale(Vector3.one * 1.1f, 0.2f).SetEase(Ease.OutBack).SetUpdate(true);
        soundManager.PlayFxSound(48);
    }

    public void HidePopupAnimation(CanvasGroup group)
    {
        if (saveManager.isLoading)
        {
            return;
        }

        popupFadeTween.Kill(true);
        popupScaleTween.Kill(true);
        group.alpha = 1;
        group.transform.localScale = Vector3.one * 1.1f;
        // The group is deactivated once the fade ends. This also happens when a later show or hide
        // call kills this tween with completion.
        popupFadeTween = group.DOFade(0, 0.1f).OnComplete(() => { group.gameObject.SetActive(false); });
        popupScaleTween = group.transform.DOScale(Vector3.one * 0.9f, 0.1f);
        soundManager.PlayFxSound(49);
    }

    public void GameOver()
    {
        // Speed must be reset before gameOver is set, because SetTimeScale returns early once
        // gameOver is true.
        SetTimeScale(1);
        gameOver = true;
        HideAll();
        gameOverHolder.ShowGameOver();
        mainCamera.thisCamera.DOShakePosition(1, 0.2f, 30, 90, true);
        soundManager.PlayFxSound(38);
    }

    public void GoToMainMenu()
    {
        SceneManager.LoadScene("Menu");
    }

    public void AttackKingdom()
    {
        // The final battle needs at least one monster; otherwise a console message is shown and
        // nothing else happens.
        if (monstersManager.monstersList.Count == 0)
        {
            console.NewInformation("There are no monsters in the Dungeon");
            return;
        }

        inEnding = true;

        //Keep Manager
        transform.SetParent(null);
        // DontDestroyOnLoad only works on root objects, so each object is detached from its parent
        // before being marked.
        DontDestroyOnLoad(gameObject);

        DontDestroyOnLoad(canvasCamera.gameObject);
        soundManager.StopMusic();
        soundManager.transform.SetParent(null);
        DontDestroyOnLoad(soundManager.gameObject);

        partyManager.transform.SetParent(null);
        DontDestroyOnLoad(partyManager.gameObject);
        partyManager.RemoveParties();

        // The monsters are saved before the scene changes.
        EndingSaveMonsters.instance.SaveMonsters();

        SceneManager.LoadScene("LastBattle");
    }

    /// <summary>
    /// Destroys every object kept alive by AttackKingdom, including the EndingSaveMonsters
    /// instance. Both ending methods call it before loading their scene.
    /// </summary>
    private void DestroyDontDestroyOnLoad()
    {
        Destroy(gameObject);
        Destroy(canvasCamera.gameObject);
        Destroy(soundManager.gameObject);
        Destroy(partyManager.gameObject);
        Destroy(EndingSaveMonsters.instance.gameObject);
    }

    public void GoToGoodEnding()
    {
        DestroyDontDestroyOnLoad();

        SceneManager.LoadScene("GoodEnding");
    }

    public void GoToBadEnding()
    {
        DestroyDontDestroyOnLoad();

        SceneManager.LoadScene("BadEnding");
    }

    public void UnlockAchievement(string id)
    {
        // Achievements are only requested when Steam has initialized; StoreStats then sends the
        // change.
        if (!SteamManager.Initialized)
        {
            return;
        }

        Steamworks.SteamUserStats.SetAchievement(id);
        Steamworks.SteamUserStats.StoreStats();
    }
}
