/*
 * Dialog for a map part whose asset bundle is not in memory. InitPanel reads the part's
 * bundleState entry. A loaded part closes the dialog, and a part still loading shows the progress
 * page. A part not loaded shows the download page only when its gate has enough stars and is
 * unlocked, and the disabled page otherwise. ClickLoadLevel starts the bundle load, and
 * UpdateLoadProgress moves the slider.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MapNotLoadedPanel : BasicCanvasFader
{

    public GameMenuModel model;
    public GameObject downloadPanel;
    public GameObject progressPanel;
    public GameObject disabledPanel;
    public Slider sliderProgress;

    private int activePart;

    public void InitPanel(int part)
    {
        // part is 1-based into bundleState.
        Debug.Log("MapNotLoadedPanel::InitPanel - " + part + " state: " + model.gameCore.bundleState[part-1]);
        activePart = part;

        disabledPanel.SetActive(false);

        if (model.gameCore.bundleState[activePart - 1] == GameSettings.BUNDLE_STATE_LOADED)
        {
            //already loaded, close.
            if (gameObject.activeSelf)
                FadePanel(false);
        }
        else
        {
            if (!gameObject.activeSelf)
                FadePanel(true);

            // The gate for this part is numbered part - 1, following MapLock, where gate i reads
            // mapsUnlocked[i - 1]. So part must be at least 2 here, or the part - 2 lookups throw.
            if (model.gameCore.bundleState[activePart - 1] == GameSettings.BUNDLE_STATE_NOT_LOADED)
            {
                int starCount = model.gameCore.GetStarCountInMap(activePart - 1);
                Debug.Log("MapNotLoadedPanel:  numStars " + starCount + " unlocked: " + GamePersistence.current.mapsUnlocked[part - 2]);
                if (starCount >= GameSettings.GAME_STARS_PER_MAP_LOCK)
                {
                    if (GamePersistence.current.mapsUnlocked[activePart - 2])
                    {
                        
                        downloadPanel.SetActive(true);
                        progressPanel.SetActive(false);
                    }
                    else
                    {

                        downloadPanel.SetActive(false);
                        progressPanel.SetActive(false);
                        disabledPanel.SetActive(true);
                    }
                    
                }
                else
                {
                    //locked
                    downloadPanel.SetActive(false);
                    progressPanel.SetActive(false);
                    disabledPanel.SetActive(true);
                }
            }
            else
            {
                // Any other state is treated as a load in progress.
                downloadPanel.SetActive(false);
                progressPanel.SetActive(true);
            }
        }
        
    }

    /// <summary>
    /// Rechecks only the gate flag, not the star count or bundle state that InitPanel also checks.
    /// </summary>
    public void UpdatePanel()
    {
        Debug.Log("MapNotLoadedPanel::UpdatePanel - " + activePart);
        //check unlocked status, update locked or downloadpanel
        if (GamePersistence.current.mapsUnlocked[activePart - 2])
        {

            downloadPanel.SetActive(true);
            progressPanel.SetActive(false);
            disabledPanel.SetActive(false);

        }
        else
        {

            downloadPanel.SetActive(false);
            progressPanel.SetActive(false);
            disabledPanel.SetActive(true);
        }
    }

    public void ClickLoadLevel()
    {
        Debug.Log("MapNotLoadedPanel::ClickLoadLevel - " + activePart);
        // Resetting the slider keeps an earlier load's value from showing while the new one
        // starts.
        sliderProgress.value = 0;
        downloadPanel.SetActive(false);
        progressPanel.SetActive(true);

        model.gameCore.BeginBundleLoad(activePart);
    }

    public void UpdateLoadProgress(float value)
    {
        // The value goes straight into the slider, so it must match the slider's range.
        sliderProgress.value = value;
    }
}
