/*
 * Drives the build editor panel. Opening slides the panel up and hides the main buttons; closing
 * clears the choice, hides the tiles and slides the buttons back. An edit choice of None hides the
 * tile grid, Expansion leaves it as it is, and any other choice shows it for placement. Tabs swap
 * the side buttons for one content list and resize the panel to the count of visible items. Each
 * slide keeps its own tween field, killed before a new one starts, so an older tween's completion
 * cannot hide a panel that was just shown again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class Editor : MonoBehaviour
{
    public Image currentOptionSelected;
    public enum EditChoices {None, Path, Core, Monsters, Traps, TreasureChest, Buildings, Decorations, Expansion}
    public EditChoices editChoice;
    public RectTransform rectTransform;
    public GameObject info;
    public RectTransform editorBg;
    public RectTransform buttons;
    public RectTransform sideButtons;
    public RectTransform monstersTab;
    /// <summary>
    /// Panel width restored by OpenEditor and ShowTabs.
    /// </summary>
    float editorBgInitWidth = 107;
    public Cancel back;
    public Button backToTabs;
    public Button close;
    int currentTab;
    public GameObject tabsHolder;
    public List<GameObject> tabsContent;

    public bool editorOpen;
    
    public void OpenEditor()
    {
        ChangeEditChoice(0);
        Manager.instance.HideInfos();
        editorBg.sizeDelta = new Vector2(editorBgInitWidth, editorBg.sizeDelta.y);

        ShowEditor(true);
        HideButtons(true);

        // Opening the editor completes step 0 of the path and expansion tutorial tasks.
        Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.Path, 0);
        Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.Expansion, 0);
    }

    public void CloseEditor(bool showButton = true)
    {
        ChangeEditChoice(0);

        if (currentOptionSelected != null) currentOptionSelected.color = Color.white;

        Manager.instance.inEditMode = false;

        HideTiles();
        HideEditor(true);

        if (showButton) ShowButtons(true);
    }

    public void ShowTiles()
    {
        Manager.instance.tilesHolder.SetActive(true);
        Manager.instance.inEditMode = true;

        for (int i = 0; i < Manager.instance.tiles.Count; i++)
        {
            Tile thisTile = Manager.instance.tiles[i];
            thisTile.SetNormalColorTile();
            // Tiles go on the Default layer so raycasts can hit them while editing; HideTiles
            // moves them to Ignore Raycast.
            thisTile.gameObject.layer = LayerMask.NameToLayer("Default");
        }

        // ShowTiles and HideTiles both hide the parent of the crow nest tiles, which needs at
        // least one entry in that list.
        Manager.instance.buildingsManager.crowNestsTiles[0].transform.parent.gameObject.SetActive(false);
    }

    public void HideTiles()
    {
        Manager.instance.inEditMode = false;
        for (int i = 0; i < Manager.instance.tiles.Count; i++)
        {
            Tile thisTile = Manager.instance.tiles[i];
            thisTile.HideColorTile(true);
            thisTile.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        }
        
        Manager.instance.buildingsManager.crowNestsTiles[0].transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// choice is cast straight to EditChoices, so it follows the enum order: 0 is None, 1 Path, 8
    /// Expansion.
    /// </summary>
    public void ChangeEditChoice(int choice)
    {
        editChoice = (EditChoices)choice;

        switch (editChoice)
        {
            // Choosing Path completes step 1 of the path tutorial task; the enum overload below
            // skips this.
            case EditChoices.Path : Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.Path, 1);
            
            break;
        }

        // None goes through DeselectOption, which also resets the highlight and hides the mouse
        // icon. Expansion skips the tile grid.
        if (editChoice == EditChoices.None)
        {
            DeselectOption();
        }
        else if (editChoice != EditChoices.Expansion)
        {
            ShowTiles();
        }
    }

    public void ChangeEditChoice(EditChoices choice) //outra versão utilizada por escripts que nao conseguem mandar int 0 para o metodo pelo inspector
    {
        editChoice = choice;

        if (editChoice == EditChoices.None)
        {
            DeselectOption();
        }
        else if (editChoice != EditChoices.Expansion)
        {
            ShowTiles();
        }
    }

    public void OptionsSelected(Button button)
    {
        // Only one button stays highlighted: the previous one turns white before the new one turns
        // cyan.
        if (currentOptionSelected != null) currentOptionSelected.color = Color.white;

        currentOptionSelected = button.image;
        currentOptionSelected.color = Color.cyan;

    }

    public void DeselectOption()
    {
        editChoice = EditChoices.None;
        if (currentOptionSelected != null) currentOptionSelected.color = Color.white;

        HideTiles();
        Manager.instance.HideMouseIcon();
    }

    public void ShowTabs()
    {
        // Resetting the choice hides the tiles while the tabs are browsed.
        ChangeEditChoice(0);

        for (int i = 0; i < tabsContent.Count; i++)
        {
            tabsContent[i].SetActive(false);   
        }

        ShowSideButtons();

        tabsHolder.SetActive(true);
        editorBg.DOSizeDelta(new Vector2(editorBgInitWidth, editorBg.sizeDelta.y), 0.3f).SetEase(Ease.OutBack);
        close.gameObject.SetActive(true);
        backToTabs.gameObject.SetActive(false);
    }

    public void ChooseTab(int tab)
    {
        currentTab = tab;
        
        for (int i = 0; i < tabsContent.Count; i++)
        {
            if (i == tab)
                tabsContent[i].SetActive(true);
            else
                tabsContent[i].SetActive(false);
        }

        HideSideButtons();
        tabsHolder.SetActive(false);

        // Counts visible items; tab 1 holds its items two levels deeper, under the first
        // child of the first child.
        int visibleItems = 0;

        if (tab == 1)
            for (int i = 0; i < tabsContent[currentTab].transform.GetChild(0).GetChild(0).childCount; i++)
            {
                if (tabsContent[currentTab].transform.GetChild(0).GetChild(0).GetChild(i).gameObject.activeInHierarchy) visibleItems++;
            }
        else
            for (int i = 0; i < tabsContent[currentTab].transform.childCount; i++)
            {
                if (tabsContent[currentTab].transform.GetChild(i).gameObject.activeInHierarchy) visibleItems++;
            }
        // Width grows by 24 for each visible item after the first, then is scaled by 6. With 3
        // items, 35 + 48 = 83, times 6 gives 498. The list is clamped to 90% of the screen width,
        // and the background gets the clamped value divided by 6, so a 400-pixel-wide screen turns
        // 498 into 360 and the background into 60. With no visible items the value is 11 * 6 = 66.
        float newSize = 35+(24*(visibleItems-1));
        newSize *= 6;

        monstersTab.sizeDelta = new Vector2(Mathf.Clamp(newSize, 0, Screen.width-(Screen.width*0.1f)), monstersTab.sizeDelta.y);
        
        editorBg.DOSizeDelta(new Vector2(Mathf.Clamp(newSize, 0, Screen.width-(Screen.width*0.1f))/6, editorBg.sizeDelta.y), 0.3f).SetEase(Ease.OutBack);
        
        // Opening a tab completes step 0 of its tutorial task; tab 3 covers three tasks at once.
        switch (tab)
        {
            case (0) : Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.DungeonCore, 0); break;

            case (1) : Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.Monsters, 0); break;

            case (2) : Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.Traps, 0); break;

            case (3) : Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.Raids, 0); Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.Arcanist, 0); Manager.instance.tutorialManager.CompleteTaskObjetive(TutorialManager.Tasks.MagicInfuser, 0); break;
        }
        
        close.gameObject.SetActive(false);
        backToTabs.gameObject.SetActive(true);
    }

    public void ShowCancel(UnityAction action = null)
    {
        back.SetEvent(action);
        // The false argument keeps the action just set; passing true clears it instead.
        ShowCancel(false);
    }

    public void ShowCancel(bool pathEditor)
    {
        if (pathEditor) back.SetEvent(null);

        back.gameObject.SetActive(true);

        // Cancel slides in after 0.2 s while the editor and main buttons slide out.
        back.rectTransform.DOAnchorPosY(-42.5f, 0.3f).SetEase(Ease.OutBack).SetDelay(0.2f);
        HideEditor();
        HideButtons();
    }

    Tween editorTween;
    public void ShowEditor(bool ease = true)
    {
        // Only acts when hidden or sliding out, so repeated calls do not restart the slide-in.
        if (!gameObject.activeInHierarchy || !editorOpen)
        {
            gameObject.SetActive(true);
            
            if (ease)
            {
                editorOpen = true;
                // Killing the running tween drops a pending hide, whose completion would otherwise
                // deactivate the panel after it is shown.
                editorTween.Kill();
                editorTween = rectTransform.DOAnchorPosY(-13, 0.3f).SetEase(Ease.OutBack).SetDelay(0.2f);
            }
            else
                rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, -13);
        }
    }


    public void HideEditor(bool ease = true)
    {
        if (gameObject.activeInHierarchy)
        {
            if (ease)
            {
                editorOpen = false;
                editorTween.Kill();
                // The object deactivates only when the slide finishes, so it stays active
                // meanwhile, and ShowEditor still acts because editorOpen is already false.
                editorTween = rectTransform.DOAnchorPosY(-200, 0.3f).SetEase(Ease.OutQuad).OnComplete( ()=> {gameObject.SetActive(false); });
            }
            else
            {
                rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, -200);
                gameObject.SetActive(false);
            }
        }
    }

    Tween buttonsTween;
    public void ShowButtons(bool ease = true)
    {
        buttons.gameObject.SetActive(true);

        // With ease off the time is 0, but a tween still runs, and showing still waits the 0.2 s
        // delay.
        float time = 0;
        if (ease)
            time = 0.3f;

        buttonsTween.Kill();
        buttonsTween = buttons.DOAnchorPosY(0, time).SetEase(Ease.OutQuad).SetDelay(0.2f);
    }

    public void HideButtons(bool ease = true)
    {
         float time = 0;
        if (ease)
            time = 0.3f;

        buttonsTween.Kill();
        // Buttons deactivate only on reaching -220. A later ShowButtons kills this tween first, so
        // that deactivation never fires.
        buttonsTween = buttons.DOAnchorPosY(-220, time).SetEase(Ease.OutQuad).OnComplete( ()=> {buttons.gameObject.SetActive(false);});
    }

    Tween sideButtonsTween;
    public void ShowSideButtons()
    {
        sideButtons.gameObject.SetActive(true);
        sideButtonsTween.Kill();
        sideButtonsTween = sideButtons.DOAnchorPosY(0, 0.3f).SetEase(Ease.OutBack);
    }

    public void HideSideButtons()
    {
        sideButtonsTween.Kill();
        sideButtonsTween = sideButtons.DOAnchorPosY(-220, 0.3f).SetEase(Ease.OutQuad).OnComplete( ()=> {sideButtons.gameObject.SetActive(false);});
    }
}
