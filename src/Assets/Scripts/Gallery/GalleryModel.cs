/*
 * Shows the game's scenes one at a time, with currentImage indexing
 * GamePersistence.current.levels. Each level shows one of three views: locked; unlocked but not
 * yet bought, with a small preview and a purchase button; or saved, which puts the scene's live
 * material on the background. Switching to a saved scene runs a two-phase fade on fadePanel,
 * driven by Update, and clicksActive blocks navigation while it runs. A multi-view grid can be
 * opened on top and left again by picking an item or closing it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GalleryModel : MonoBehaviour {

	public GameCore gameCore;

	public GameObject background;
	public GameObject textCurrentImage;

	public GameObject goLockedPanel;
	public GameObject goNotSavedPanel;
	public GameObject goLevelImageSmall;

	public GameObject buttonSaveToGallery;
	public GameObject textSaveToGallery;

	public GameObject buttonLeft, buttonRight;

	public GameObject cornerLeft;
	public GameObject cornerRight;
	public GameObject bottomPanel;
	public GameObject fadePanel;

	public GalleryMultiViewPanel galleryPanel;

	public Sprite buttonDisabledSprite;
	public Sprite buttonEnabledSprite;

	/// <summary>
	/// Index of the shown level; it is kept between openings, so Init shows the last viewed scene.
	/// </summary>
	private int currentImage;

	/// <summary>
	/// Fade state: fadeIn raises the panel alpha from 0 to 1 and fadeOut lowers it from 1 to 0,
	/// each over fadeSeconds from startTime.
	/// </summary>
	private bool fadeIn;
	private bool fadeOut;
	private float fadeSeconds = 0.5f;
	private float panelAlpha;
	private float startTime;
	private float t;

	private bool clicksActive = true;

	private bool fromLevelMap;

	/// <summary>
	/// Remembers where the gallery was opened from for ClickBackToMap and shows the current scene
	/// without a fade. The save cost is written with group separators, so 1500 becomes 1,500 in
	/// English cultures.
	/// </summary>
	public void Init(bool fromMap){
		fromLevelMap = fromMap;
		ShowLevel(currentImage, true);
		textSaveToGallery.GetComponent<TextMeshProUGUI>().SetText(Constants.DIAMONDS_SAVE_TO_GALLERY.ToString ("n0"));
	}

	/// <summary>
	/// Writes the position counter, so index 2 of 20 levels reads "3 of 20", and hides the arrow at
	/// each end before choosing the view.
	/// </summary>
	public void ShowLevel(int levelIndex, bool skipFade = false){
		clicksActive = false;
		currentImage = levelIndex;
		textCurrentImage.GetComponent<TextMeshProUGUI>().SetText((currentImage + 1) + " of " + GamePersistence.current.levels.Length);
		buttonLeft.SetActive(true);
		if(currentImage == 0){
			buttonLeft.SetActive(false);	
		}
		buttonRight.SetActive(true);
		if(currentImage >= GamePersistence.current.levels.Length-1){
			buttonRight.SetActive(false);		
		}

		Level levelModel = GamePersistence.current.levels[currentImage];

		// The locked and not-saved views leave fadePanel fully opaque, which lets FadeNewImage
		// skip straight to fading out.
		if(levelModel.locked){
			goLockedPanel.SetActive(true);
			goNotSavedPanel.SetActive(false);
			fadePanel.SetActive(true);
			fadePanel.GetComponent<CanvasGroup>().alpha = 1f;
			clicksActive = true;
		}
		else if(levelModel.savedToGallery == false){
			goLevelImageSmall.GetComponent<RawImage>().texture = gameCore.GetSceneTexture(currentImage);
			goLockedPanel.SetActive(false);
			goNotSavedPanel.SetActive(true);
			// The purchase button is enabled only when the balance covers the save cost.
			if(GamePersistence.current.totalCoins >= Constants.DIAMONDS_SAVE_TO_GALLERY){
				buttonSaveToGallery.GetComponent<Button>().interactable = true;
				buttonSaveToGallery.GetComponent<Image>().sprite = buttonEnabledSprite;
			}
			else {
				buttonSaveToGallery.GetComponent<Button>().interactable = false;
				buttonSaveToGallery.GetComponent<Image>().sprite = buttonDisabledSprite;
			}
			fadePanel.SetActive(true);
			fadePanel.GetComponent<CanvasGroup>().alpha = 1f;
			clicksActive = true;
		}
		else {
			// skipFade, used by Init, sets the background at once and hides the panel.
			if(!skipFade){
				FadeNewImage();
			}
			else {
				SetBGImage();
				fadePanel.SetActive(false);
				clicksActive = true;
			}
			goLockedPanel.SetActive(false);
			goNotSavedPanel.SetActive(false);
		}
	}

	/// <summary>
	/// If the panel is already visible, the new background is set beneath it and only the fade-out
	/// runs. Otherwise the panel fades in first, and Update swaps the background once it is opaque.
	/// </summary>
	public void FadeNewImage(){
		if(fadePanel.activeSelf){
			SetBGImage();

			fadeOut = true;
			panelAlpha = 1f;
		}
		else {
			fadeIn = true;
			panelAlpha = 0f;
		}
		
		fadePanel.GetComponent<CanvasGroup>().alpha = panelAlpha;
		fadePanel.SetActive(true);
		startTime = Time.time;

	}

	private void SetBGImage(){
		this.gameCore.CleanBackground();
		background.GetComponent<Renderer>().sharedMaterial = DgArtManager.GetSceneMaterial(gameCore.GetSceneTexture(currentImage), currentImage, gameCore.gameConfig.liveEffects[currentImage], MaterialType.Live);
	}

	/// <summary>
	/// Mathf.Lerp clamps its fraction, so the alpha lands exactly on 1 or 0 once fadeSeconds have
	/// passed; with 0.5 seconds, 0.25 s in gives alpha 0.5. The background swap happens while the
	/// panel fully covers it.
	/// </summary>
	void Update(){
		if(fadeIn){
			t = (Time.time - startTime) / fadeSeconds;
       		panelAlpha = Mathf.Lerp(0, 1, t);

			fadePanel.GetComponent<CanvasGroup>().alpha = panelAlpha;
			if(panelAlpha >= 1f){
				SetBGImage();
				fadeIn = false;
				fadeOut = true;
				startTime = Time.time;
			}
		}
		if(fadeOut){
			t = (Time.time - startTime) / fadeSeconds;
       		panelAlpha = Mathf.Lerp(1, 0, t);

			fadePanel.GetComponent<CanvasGroup>().alpha = panelAlpha;
			if(panelAlpha <= 0){
				fadeOut = false;
				fadePanel.SetActive(false);
				clicksActive = true;
			}
		}
	}

	public void ClickLeft(){

		if(clicksActive && currentImage > 0){
			gameCore.PlaySound(Constants.CLICK_BUTTON);
			ShowLevel(currentImage - 1);
		}
	}

	public void ClickRight(){
		if(clicksActive && currentImage < GamePersistence.current.levels.Length - 1){
			gameCore.PlaySound(Constants.CLICK_BUTTON);
			ShowLevel(currentImage + 1);
		}
	}

	/// <summary>
	/// Charges the save cost, marks the level saved and persists it; ShowLevel then redraws the
	/// level in the saved view with a fade.
	/// </summary>
	public void ClickSaveToGallery(){
		if(clicksActive){
			GamePersistence.current.totalCoins -= Constants.DIAMONDS_SAVE_TO_GALLERY;
			GamePersistence.current.levels[currentImage].savedToGallery = true;
			SaveLoad.Save();
			gameCore.PlaySound(Constants.COIN_SPEND);
			ShowLevel(currentImage);
		}
	}

	/// <summary>
	/// Switches to the grid view: hides the single-scene elements and background, refreshes the
	/// grid holders, and blocks single-view clicks until the grid closes.
	/// </summary>
	public void ClickGallery(){
		if(clicksActive){
			gameCore.PlaySound(Constants.CLICK_BUTTON);
			cornerLeft.SetActive(false);
			cornerRight.SetActive(false);
			bottomPanel.SetActive(false);
			fadePanel.SetActive(false);
			goLockedPanel.SetActive(false);
			goNotSavedPanel.SetActive(false);

			gameCore.gameConfig.UpdateGalleryLevelHolders ();
            this.galleryPanel.FadePanel(true);
			gameCore.gameConfig.ShowWoodBackground (true);
			gameCore.gameConfig.ShowGalleryLevelSelection(true);
			gameCore.background.SetActive(false);
			clicksActive = false;

			gameCore.gameState = Constants.STATE_GALLERY_MULTIVIEW;
		}
	}

	/// <summary>
	/// Re-enables the panels before calling ShowLevel, which then hides the ones the current level
	/// does not need.
	/// </summary>
	public void ClickCloseGalleryView(){
		gameCore.PlaySound(Constants.CLICK_BUTTON);
        this.galleryPanel.FadePanel(false);
		cornerLeft.SetActive(true);
		cornerRight.SetActive(true);
		bottomPanel.SetActive(true);
		fadePanel.SetActive(true);
		goLockedPanel.SetActive(true);
		goNotSavedPanel.SetActive(true);
		gameCore.gameConfig.ShowWoodBackground (false);
		gameCore.gameConfig.ShowGalleryLevelSelection (false);
		gameCore.background.SetActive(true);

		ShowLevel(currentImage);
		clicksActive = true;

		gameCore.gameState = Constants.STATE_GALLERY;
	}

	/// <summary>
	/// Same return path as ClickCloseGalleryView, but it jumps to the picked level and leaves the
	/// game state unchanged.
	/// </summary>
	public void ClickGalleryItem(Level level){
		gameCore.PlaySound(Constants.CLICK_BUTTON);
        this.galleryPanel.FadePanel(false);
		cornerLeft.SetActive(true);
		cornerRight.SetActive(true);
		bottomPanel.SetActive(true);
		fadePanel.SetActive(true);
		goLockedPanel.SetActive(true);
		goNotSavedPanel.SetActive(true);
		gameCore.gameConfig.ShowWoodBackground (false);
		gameCore.gameConfig.ShowGalleryLevelSelection (false);
		gameCore.background.SetActive(true);

		ShowLevel(level.levelIndex);
		clicksActive = true;
	}

	public void ClickBackToMap(){
		gameCore.PlaySound(Constants.CLICK_BUTTON);
		gameCore.CloseGallery(fromLevelMap);
	}
}
