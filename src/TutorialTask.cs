/*
 * Shows one tutorial task's objectives, which must be completed in order. Each objective gets a
 * check mark, and the count is copied to the tutorial manager. When every objective is done, the
 * task either completes after a short delay or fades in an information panel. With that panel, the
 * task completes only once the player clicks OK.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialTask : MonoBehaviour
{
    public List<Image> objectivesChecks;
    public int objectivesCompleted;

    [Header("With Information")]
    public CanvasGroup objectives;
    public CanvasGroup information;

    bool clicked;

    /// <summary>
    /// Only the next expected index is accepted. Repeated or out-of-order indexes are ignored, so a
    /// task with three checks must receive 0, 1 and 2 in that order.
    /// </summary>
    public void CompleteObjective(int index)
    {
        if (objectivesCompleted == index)
        {
            Image check = objectivesChecks[index];
            check.sprite = Manager.instance.tutorialManager.objectiveCompletedSprite;
            check.transform.DOPunchScale(Vector3.one * 0.5f, .5f, 1, 0f);

            objectivesCompleted++;
            Manager.instance.tutorialManager.objectiveIndex = objectivesCompleted;

            if (objectivesCompleted == objectivesChecks.Count)
            {
                if(information != null)
                {
                    // After a 0.25 s delay, the objectives fade out over 0.5 s, and only then does
                    // the information panel fade in.
                    objectives.DOFade(0, 0.5f).SetDelay(0.25f).OnComplete(() =>
                    {
                        information.DOFade(1, 0.5f);
                    });
                }
                else
                {
                    Manager.instance.tutorialManager.CompleteTask(0.25f);
                }
            }
        }
    }

    public void ClickOkButton()
    {
        // OK works once, and only after the information panel is fully visible at alpha 1, so
        // clicks during the fade do nothing.
        if(!clicked && information.alpha == 1)
        {
            clicked = true;

            Manager.instance.tutorialManager.CompleteTask(0f);
        }
    }
}
