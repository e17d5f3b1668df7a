/*
 * Handles the review prompt: Yes defers to the menu model, while declining closes the panel and
 * saves a refused flag.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ReviewRequestPanel : BasicCanvasFader
{
    public GameMenuModel model;

    public void ClickYes()
    {
        model.ClickReview();
    }

    public void ClickBackToGame()
    {
        model.ClickCloseReviewRequestPanel();

        GamePersistence.current.reviewRefused = true;
        SaveLoad.Save();
    }

}
