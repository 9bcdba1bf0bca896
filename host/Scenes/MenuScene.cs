// The Menu scene as the editor would have set it up: MenuManager with its 5 save slot cards,
// buttons and popups, OptionsManager, SoundManager, MenuAnimation, MenuCloud and the tutorial toggle.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class MenuScene
{
    public static void Build()
    {
        Camera camera = global::Build.Add<Camera>("Main Camera");

        GameObject canvas = global::Build.Object("Canvas");
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        canvas.AddComponent<Canvas>();
        CanvasScaler scaler = canvas.AddComponent<CanvasScaler>();
        Transform ui = canvas.transform;

        SoundManager sound = global::Build.Add<SoundManager>("SoundManager");
        sound.musicSource = global::Build.Add<AudioSource>("MusicSource", sound.transform);
        sound.fxSource = global::Build.Add<AudioSource>("FxSource", sound.transform);
        // MenuAnimation plays fx 0 when the menu has faded in.
        sound.fxList = new List<AudioClip> { new AudioClip { name = "Fx_0" } };

        // The menu's buttons fade in (alpha 0, not interactable until MenuAnimation allows it).
        CanvasGroup buttonsGroup = global::Build.Add<CanvasGroup>("MenuGroup", ui);
        buttonsGroup.alpha = 0;
        buttonsGroup.interactable = false;
        GameObject menuButtons = global::Build.Object("MenuButtons", buttonsGroup.transform);
        global::Build.Add<Button>("NewGameButton", menuButtons.transform);
        GameObject continueButton = global::Build.Add<Button>("ContinueButton", menuButtons.transform).gameObject;
        GameObject loadButton = global::Build.Add<Button>("LoadButton", menuButtons.transform).gameObject;
        continueButton.SetActive(false);
        loadButton.SetActive(false);
        global::Build.Add<Button>("OptionsButton", menuButtons.transform);
        global::Build.Add<Button>("QuitButton", menuButtons.transform);
        Image selection = global::Build.Add<Image>("Selection", menuButtons.transform);
        selection.fillAmount = 0;
        Toggle tutorialToggle = global::Build.Add<Toggle>("TutorialToggle", buttonsGroup.transform);

        // Save slot cards start hidden; SaveSlot.UpdateSlot shows those that have a file.
        GameObject savesHolder = global::Build.Object("SavesHolder", buttonsGroup.transform);
        var slots = new List<SaveSlot>();
        for (int i = 1; i <= 5; i++)
        {
            SaveSlot slot = global::Build.Add<SaveSlot>("SaveSlot_" + i, savesHolder.transform);
            slot.dayText = global::Build.Add<TextMeshProUGUI>("SaveSlot_" + i + "_Day", slot.transform);
            slot.rankText = global::Build.Add<TextMeshProUGUI>("SaveSlot_" + i + "_Rank", slot.transform);
            slot.essenceText = global::Build.Add<TextMeshProUGUI>("SaveSlot_" + i + "_Essence", slot.transform);
            slot.soulsText = global::Build.Add<TextMeshProUGUI>("SaveSlot_" + i + "_Souls", slot.transform);
            slot.goldText = global::Build.Add<TextMeshProUGUI>("SaveSlot_" + i + "_Gold", slot.transform);
            slot.magicStonesText = global::Build.Add<TextMeshProUGUI>("SaveSlot_" + i + "_MagicStones", slot.transform);
            slot.latestSave = global::Build.Object("SaveSlot_" + i + "_LatestSave", slot.transform);
            slot.latestSave.SetActive(false);
            slot.gameObject.SetActive(false);
            slots.Add(slot);
        }
        GameObject backButton = global::Build.Add<Button>("BackButton", savesHolder.transform).gameObject;
        savesHolder.SetActive(false);

        GameObject newGameWarning = global::Build.Object("NewGameWarningPopup", ui);
        global::Build.Add<Button>("ConfirmNewGameButton", newGameWarning.transform);
        newGameWarning.SetActive(false);
        GameObject latestSavePopup = global::Build.Object("LatestSavePopup", ui);
        global::Build.Add<Button>("LoadPreviousButton", latestSavePopup.transform);
        global::Build.Add<Button>("HideLatestSavePopupButton", latestSavePopup.transform);
        latestSavePopup.SetActive(false);

        OptionsManager options = global::Build.Add<OptionsManager>("Options", ui);
        options.musicSlider = global::Build.Add<Slider>("MusicSlider", options.transform);
        options.soundSlider = global::Build.Add<Slider>("SoundSlider", options.transform);

        MenuManager menu = global::Build.Add<MenuManager>("MenuManager");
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

        MenuAnimation animation = global::Build.Add<MenuAnimation>("MenuAnimation", ui);
        animation.mainCamera = camera;
        animation.canvas = (RectTransform)canvas.transform;
        animation.canvasScaler = scaler;
        animation.canvasGroup = buttonsGroup;
        animation.fill = global::Build.Add<Image>("TitleFill", ui);
        animation.fill.fillAmount = 0;

        for (int i = 1; i <= 2; i++)
        {
            MenuCloud cloud = global::Build.Add<MenuCloud>("Cloud_" + i, ui);
            cloud.image = cloud.gameObject.AddComponent<Image>();
        }
    }
}
