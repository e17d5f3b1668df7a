/*
 * Dialog for a closed map gate. With fewer stars than the target it shows the locked page and how
 * many stars are still missing. Otherwise it shows the ready-to-unlock page. Its buttons pass the
 * saved gate index, or a close request, to the menu model.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MapLockedPanel : BasicCanvasFader
{
    public GameMenuModel model;
    public GameObject lockedPanel;
    public GameObject readyToUnlockPanel;
    public GameObject textLocked;
    
    private int lockIndex;


    public void Init(int index)
    {
        lockIndex = index;

        int starCount = model.gameCore.GetStarCountInMap(index);

        if (starCount < GameSettings.GAME_STARS_PER_MAP_LOCK)
        {
            lockedPanel.SetActive(true);
            readyToUnlockPanel.SetActive(false);
            // With a target of 10 and 7 stars collected, this reads "3 more stars".
            textLocked.GetComponent<TextMeshProUGUI>().SetText("You need to collect " + (GameSettings.GAME_STARS_PER_MAP_LOCK - starCount) + " more stars on this map to unlock the gate!");
            return;
        }

        lockedPanel.SetActive(false);
        readyToUnlockPanel.SetActive(true);
    }

    public void ClickUnlock()
    {
        model.ClickUnlockMapLock(lockIndex );
    }

    public void ClickBackToGame()
    {
        model.ClickCloseMapLockDialog();
    }
}
