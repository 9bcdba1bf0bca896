// The Menu scene as the editor would have set it up: MenuManager with its 5 save slot cards,
// buttons and popups, OptionsManager, SoundManager, MenuAnimation, MenuCloud and the tutorial toggle.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class MenuScene
{
    /// <summary>
    /// Builds the menu hierarchy bottom-up: each object a manager field points at is created first,
    /// and MenuManager and MenuAnimation come last to receive those references, so moving their
    /// blocks above the creation steps would leave fields pointing at nothing.
    /// </summary>
    public static void Build()
    {
        Camera camera = Make.Add<Camera>("Main Camera");

        GameObject canvas = Make.Object("Canvas");
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        canvas.AddComponent<Canvas>();
        // The scaler is kept in a local only so that MenuAnimation.canvasScaler can be wired to it
        // at the end.
        CanvasScaler scaler = canvas.AddComponent<CanvasScaler>();
        Transform ui = canvas.transform;

        SoundManager sound = Make.Add<SoundManager>("SoundManager");
        sound.musicSource = Make.Add<AudioSource>("MusicSource", sound.transform);
        sound.fxSource = Make.Add<AudioSource>("FxSource", sound.transform);
        // MenuAnimation plays fx 0 when the menu has faded in.
        sound.fxList = new List<AudioClip> { new AudioClip { name = "Fx_0" } };

        // The menu's buttons fade in (alpha 0, not interactable until MenuAnimation allows it).
        CanvasGroup buttonsGroup = Make.Add<CanvasGroup>("MenuGroup", ui);
        buttonsGroup.alpha = 0;
        buttonsGroup.interactable = false;
        // Every menu button goes under MenuButtons, itself inside the faded group, so the group's
        // alpha and interactable flag reach all of them at once.
        GameObject menuButtons = Make.Object("MenuButtons", buttonsGroup.transform);
        Make.Add<Button>("NewGameButton", menuButtons.transform);
        GameObject continueButton = Make.Add<Button>("ContinueButton", menuButtons.transform).gameObject;
        GameObject loadButton = Make.Add<Button>("LoadButton", menuButtons.transform).gameObject;
        // Continue and Load start inactive; their objects are kept in locals because MenuManager
        // is handed both below.
        continueButton.SetActive(false);
        loadButton.SetActive(false);
        Make.Add<Button>("OptionsButton", menuButtons.transform);
        Make.Add<Button>("QuitButton", menuButtons.transform);
        Image selection = Make.Add<Image>("Selection", menuButtons.transform);
        // fillAmount 0 leaves the selection image showing nothing at first.
        selection.fillAmount = 0;
        Toggle tutorialToggle = Make.Add<Toggle>("TutorialToggle", buttonsGroup.transform);

        // Save slot cards start hidden; SaveSlot.UpdateSlot shows those that have a file.
        GameObject savesHolder = Make.Object("SavesHolder", buttonsGroup.transform);
        var slots = new List<SaveSlot>();
        // Cards are numbered 1 to 5 in their names and added to slots in that order, so slots[0]
        // is SaveSlot_1 and slots[4] is SaveSlot_5.
        for (int i = 1; i <= 5; i++)
        {
            SaveSlot slot = Make.Add<SaveSlot>("SaveSlot_" + i, savesHolder.transform);
            slot.dayText = Make.Add<TextMeshProUGUI>("SaveSlot_" + i + "_Day", slot.transform);
            slot.rankText = Make.Add<TextMeshProUGUI>("SaveSlot_" + i + "_Rank", slot.transform);
            slot.essenceText = Make.Add<TextMeshProUGUI>("SaveSlot_" + i + "_Essence", slot.transform);
            slot.soulsText = Make.Add<TextMeshProUGUI>("SaveSlot_" + i + "_Souls", slot.transform);
            slot.goldText = Make.Add<TextMeshProUGUI>("SaveSlot_" + i + "_Gold", slot.transform);
            slot.magicStonesText = Make.Add<TextMeshProUGUI>("SaveSlot_" + i + "_MagicStones", slot.transform);
            // The latest-save marker starts hidden on each card.
            slot.latestSave = Make.Object("SaveSlot_" + i + "_LatestSave", slot.transform);
            slot.latestSave.SetActive(false);
            slot.gameObject.SetActive(false);
            slots.Add(slot);
        }
        // The back button sits inside SavesHolder, so it appears and hides together with the
        // cards.
        GameObject backButton = Make.Add<Button>("BackButton", savesHolder.transform).gameObject;
        // Hidden after the loop; since each card is also inactive, activating only the holder
        // still shows no card.
        savesHolder.SetActive(false);

        // Both popups hang directly under the canvas rather than in the faded group, so the
        // group's alpha 0 does not hide them; each is set inactive instead.
        GameObject newGameWarning = Make.Object("NewGameWarningPopup", ui);
        Make.Add<Button>("ConfirmNewGameButton", newGameWarning.transform);
        newGameWarning.SetActive(false);
        GameObject latestSavePopup = Make.Object("LatestSavePopup", ui);
        Make.Add<Button>("LoadPreviousButton", latestSavePopup.transform);
        Make.Add<Button>("HideLatestSavePopupButton", latestSavePopup.transform);
        latestSavePopup.SetActive(false);

        OptionsManager options = Make.Add<OptionsManager>("Options", ui);
        options.musicSlider = Make.Add<Slider>("MusicSlider", options.transform);
        options.soundSlider = Make.Add<Slider>("SoundSlider", options.transform);

        // MenuManager sits at the scene root and is given the buttons, slot list, options and
        // popups built above.
        MenuManager menu = Make.Add<MenuManager>("MenuManager");
        menu.soundManager = sound;
        menu.selection = selection;
        menu.continueButton = continueButton;
        menu.loadButton = loadButton;
        menu.menuButtons = menuButtons;
        menu.savesHolder = savesHolder;
        menu.saveSlots = slots;
        menu.backButton = backButton;
        menu.options = options;
        menu.newGameWarningPopup = newGameWarning;
        menu.latestSavePopup = latestSavePopup;
        menu.tutorialToggle = tutorialToggle;

        MenuAnimation animation = Make.Add<MenuAnimation>("MenuAnimation", ui);
        animation.mainCamera = camera;
        animation.canvas = (RectTransform)canvas.transform;
        animation.canvasScaler = scaler;
        animation.canvasGroup = buttonsGroup;
        // TitleFill starts with fillAmount 0, so the title image shows nothing until its fill is
        // raised.
        animation.fill = Make.Add<Image>("TitleFill", ui);
        animation.fill.fillAmount = 0;

        for (int i = 1; i <= 2; i++)
        {
            // Two clouds, Cloud_1 and Cloud_2; the Image is added onto each cloud's own object and
            // assigned to its image field.
            MenuCloud cloud = Make.Add<MenuCloud>("Cloud_" + i, ui);
            cloud.image = cloud.gameObject.AddComponent<Image>();
        }
    }
}
