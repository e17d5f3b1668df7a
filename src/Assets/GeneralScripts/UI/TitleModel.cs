/*
 * Runs the title screen. Initialize calls Reset, which sets the background, title sprite and daily
 * chest state, then bounces the title down to y -200. When that tween finishes, TitleComplete
 * fades the logo in and arms a manual fade. Update then drives the fade, raising the alpha of the
 * chest panel and both buttons from 0 to 1 over fadeSeconds.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TitleModel : MonoBehaviour {

    public GameCore gameCore;
    public GameObject goTitleCanvas;
    public GameObject background;
    public GameObject goTitle;
    public GameObject goLogo;
    public GameObject goButtonPlay;
    public GameObject goButtonFacebookLogin;
    public GameObject goButtonClassicMode;
    public GameObject goChestPanel;
    public GameObject goChestAvailable;
    public GameObject goChestUnavailable;
    public GameObject goUnavailableTextDetails;

    /// <summary>
    /// Fade state is read only by Update, after TitleComplete sets fadeIn and startTime.
    /// </summary>
    bool fadeIn;
    float currentAlpha;
    float startTime;
    float t;
    float fadeSeconds = 2F;

    public void Initialize()
    {
        Reset();

        goTitleCanvas.SetActive(true);

        Vector3 landingPosition = (Vector3)goTitle.GetComponent<Image>().rectTransform.anchoredPosition;
        landingPosition.y = -200;

        LeanTween.move(goTitle.GetComponent<Image>().rectTransform, landingPosition, 2).setEase(LeanTweenType.easeOutBounce).setOnComplete(TitleComplete);
    }

    public void Reset()
    {
        background.GetComponent<Renderer>().sharedMaterial = DgArtManager.GetSceneMaterial(gameCore.GetSceneTexture(gameCore.menuArtIndex), gameCore.menuArtIndex, gameCore.gameConfig.liveEffects[gameCore.menuArtIndex], MaterialType.Live);

        goTitle.GetComponent<Image>().sprite = gameCore.gameConfig.titleGraphic;

        // Dates are compared as yyyyMMdd integers, so a reward last claimed on any earlier day is
        // a smaller number and the chest shows as available.
        if (GamePersistence.current.lastDailyReward < int.Parse(System.DateTime.Now.ToString("yyyyMMdd")))
        {
            goChestAvailable.SetActive(true);
            goChestUnavailable.SetActive(false);
        }
        else
        {
            goChestAvailable.SetActive(false);
            goChestUnavailable.SetActive(true);

            System.DateTime currTime = System.DateTime.Now;
            // Adding a day and taking Date gives the next local midnight, the time the chest
            // becomes available again.
            System.DateTime futureTime = currTime.AddDays(1).Date;

            System.TimeSpan difference = futureTime - currTime;
            float seconds = (float)difference.TotalSeconds;
            // For example, 5400 seconds left gives 1 hour and a remainder of 1800, so 30 minutes
            // and the text "1:30". Single-digit minutes get a leading zero.
            int hours = Mathf.FloorToInt(seconds / 3600);
            int rest = Mathf.FloorToInt(seconds % 3600);
            string strMinutes = Mathf.FloorToInt(rest / 60).ToString();
            if (strMinutes.Length == 1)
                strMinutes = "0"+ strMinutes;

            goUnavailableTextDetails.GetComponent<TextMeshProUGUI>().SetText("Available in: " + hours + ":" + strMinutes);
        }
    }

    void TitleComplete()
    {
        Color col = goLogo.GetComponent<Image>().color;
        // The alpha is set to zero before activation so the logo does not show at full opacity
        // before its fade begins.
        col.a = 0;
        goLogo.GetComponent<Image>().color = col;

        goLogo.SetActive(true);
        LeanTween.alpha(goLogo.GetComponent<Image>().rectTransform, 1, 2);

        fadeIn = true;
        startTime = Time.time;

        goChestPanel.GetComponent<CanvasGroup>().alpha = 0;
        goChestPanel.SetActive(true);

        goButtonPlay.GetComponent<CanvasGroup>().alpha = 0;
        goButtonPlay.SetActive(true);

        goButtonClassicMode.GetComponent<CanvasGroup>().alpha = 0;
        goButtonClassicMode.SetActive(true);
    }

    public void ClickPlay()
    {
        gameCore.ClickPlay();
    }

    public void ClickFacebook()
    {
    }

    void Update()
    {
        if (fadeIn)
        {
            // t passes 1 after fadeSeconds; Mathf.Lerp clamps it, so alpha reaches exactly 1 and
            // the fade stops.
            t = (Time.time - startTime) / fadeSeconds;
            currentAlpha = Mathf.Lerp(0, 1, t);
            goChestPanel.GetComponent<CanvasGroup>().alpha = currentAlpha;
            goButtonPlay.GetComponent<CanvasGroup>().alpha = currentAlpha;
            goButtonClassicMode.GetComponent<CanvasGroup>().alpha = currentAlpha;
            if (currentAlpha >= 1)
            {
                fadeIn = false;
            }
        }
    }
}
