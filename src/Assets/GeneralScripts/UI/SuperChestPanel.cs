/*
 * Dialog for a super chest: Init compares the map's stars with the threshold and shows either a
 * locked panel saying how many stars remain or an unlock panel. Unlock forwards the stored index
 * to the menu model.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SuperChestPanel : BasicCanvasFader
{
    public GameMenuModel model;
    public GameObject lockedPanel;
    public GameObject readyToUnlockPanel;
    public GameObject textLocked;

    int lockIndex;

    public void Init(int index)
    {
        lockIndex = index;
        int numStars = model.gameCore.GetStarCountInMap(index);
        if (numStars < GameSettings.GAME_STARS_PER_SUPER_CHEST)
        {
            lockedPanel.SetActive(true);
            readyToUnlockPanel.SetActive(false);
            // For example, 12 stars against a threshold of 20 reads "collect 8 more stars".
            textLocked.GetComponent<TextMeshProUGUI>().SetText("You need to collect " + (GameSettings.GAME_STARS_PER_SUPER_CHEST - numStars) + " more stars on this map to unlock the chest!");
        }
        else
        {
            lockedPanel.SetActive(false);
            readyToUnlockPanel.SetActive(true);
        }
    }

    public void ClickUnlock()
    {
        model.ClickUnlockSuperChest(lockIndex);
    }

    public void ClickBackToGame()
    {
        model.ClickCloseSuperChestDialog();
    }

 
}
