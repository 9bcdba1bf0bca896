using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour {
    #region Tasks
    #region Enums
    /// <summary>
    /// Each value must equal the position of its task in the tasks list, because
    /// CompleteTaskObjetive casts it to compare with taskIndex.
    /// </summary>
    public enum Tasks {
        Camera = 0,
        Path = 1,
        DungeonCore = 2,
        TreasureChest = 3,
        Resources = 4,
        Adventurers = 5,
        Monsters = 6,
        Skills = 7,
        DungeonRank = 8,
        ManagingSkills = 9,
        Traps = 10,
        Buildings = 11,
        Raids = 12,
        Attack = 13,
        Arcanist = 14,
        ResearchTree = 15,
        Expansion = 16,
        MagicInfuser = 17,
        Magic = 18
    }
    #endregion Enums

    [SerializeField] private bool showTutorial = true;

    [Header("UI")]
    public GameObject tutorialHolder;

    [Header("Tasks")]
    public List<TutorialTask> tasks;
    public int taskIndex;
    public int objectiveIndex;
    public CanvasGroup canvasGroup;
    public Sprite objectiveCompletedSprite;
    public Toggle tutorialToggle;
    #endregion Tasks

    #region Base functions
    private void Start() {
        //Get the bool for the tutorial
        int value = PlayerPrefs.GetInt("Tutorial", 1);

        // The default of 1 shows the tutorial on first run; any stored value other than 1 hides
        // it.
        showTutorial = (value == 1);
        tutorialToggle.isOn = showTutorial;
        tutorialHolder.SetActive(showTutorial);
    }
    #endregion Base functions
    // Loads the tutorial and completes the player's progress on said task
    public void LoadTutorial() {
        // Close the first task to prevent incomplete tasks from being filled out
        tasks[0].gameObject.SetActive(false);

        // Complete the tasks the player has completed
        int savedObjectives = objectiveIndex;
        for (int i = 0; i < savedObjectives; i++) {
            // Replays saved progress, so objectiveIndex 3 completes objectives 0, 1 and 2.
            tasks[this.taskIndex].CompleteObjective(i);
        }

        // If the player has not completed all tasks synchronize with their progress
        if (this.taskIndex < tasks.Count) {
            tasks[this.taskIndex].gameObject.SetActive(true);
        }
    }
    public void CompleteTask(float delay = 0.0f) {
        // The swap runs only after the fade-out, so the change of task is never seen.
        canvasGroup.DOFade(0.0f, 0.25f).SetDelay(delay).OnComplete(() => {
            // Hid the current task
            tasks[taskIndex].gameObject.SetActive(false);

            // Addd to the task index
            taskIndex++;
            // The next task starts with none of its objectives done.
            objectiveIndex = 0;

            // If the player hasn't complete all tasks, show the next task
            if (taskIndex < tasks.Count) {
                tasks[taskIndex].gameObject.SetActive(true);
                canvasGroup.DOFade(1.0f, 0.5f);
            }
        });
    }

    // Completes the given task's objective if needed
    public void CompleteTaskObjetive(Tasks task, int objetiveIndex) {
        // Objectives for any task but the current one are ignored.
        if (taskIndex == (int)task) {
            tasks[taskIndex].CompleteObjective(objetiveIndex);
        }
    }

    // Toggles the tutorial window
    public void ToggleTutorial(bool value) {
        showTutorial = value;
        tutorialHolder.SetActive(showTutorial);

        // Sets the tutorial bool
        PlayerPrefs.SetInt("Tutorial", showTutorial ? 1 : 0);
        PlayerPrefs.Save();
    }

    public void ShowTutorial() {
        // Keeps a player's opt-out in force.
        if (showTutorial) {
            tutorialHolder.SetActive(true);
        }
    }
}
