/*
 * Draws one menu level cell: lock, five mastery stars over their wells, a thumbnail, and a
 * bouncing marker for the highest available level. PreInit must run first, since it fills the
 * stars and wells arrays that Init and InitNotLoaded index from 0 to 4. Init reflects a Level's
 * real state, while InitNotLoaded greys everything and blocks clicks.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameMenuLevelHolder : MonoBehaviour {
	
	public GameObject lockImage;
	public GameObject[] stars;
	public GameObject[] wells;
	public GameObject levelImagePanel;
	public GameObject levelImage;
	public GameObject goCurrent;
	public Level levelModel;
	public bool classicMode;
	bool bouncing;
	bool levelImageInitialized = false;
	bool isOver;
	public bool allowClicks = true;
	GameMenuModel model;
	
	
	public void PreInit() {
		
		stars = new GameObject[5];
		wells = new GameObject[5];
		foreach (Transform trans in this.gameObject.transform) {
			GameObject goChild = trans.gameObject;
			// Only children named Star1 to Star5 or Well1 to Well5 are taken: the fifth character
			// picks the slot, so Star3 goes to stars[2]; other children are skipped.
			if (goChild.name.Length == 5 && goChild.name.Substring(0,4) == "Star") {
				int levelNumber = int.Parse(goChild.name.Substring(4,1));
				stars[levelNumber-1] = goChild;
				// Stars get z -0.3 and wells -0.1 so the two keep a fixed depth order, and stars
				// also move to their own sorting layer.
				goChild.transform.localPosition = new Vector3(goChild.transform.localPosition.x, goChild.transform.localPosition.y, -0.3f);
                goChild.GetComponent<SpriteRenderer>().sortingLayerName = "MovingPuzzlePiece";
            } else if (goChild.name.Length == 5 && goChild.name.Substring(0,4) == "Well") {
				int levelNumber = int.Parse(goChild.name.Substring(4,1));
				wells[levelNumber-1] = goChild;
				goChild.transform.localPosition = new Vector3(goChild.transform.localPosition.x, goChild.transform.localPosition.y, -0.1f);
			}
		}
	}
	
	
	public void Init(Level lm, GameMenuModel m) {
	
		model = m;
		
		levelModel = lm;
		
		for (int i = 0; i < 5; i++) {
			stars[i].SetActive(false);
			if (levelModel.masteries[i].completed) {
				stars[i].SetActive(true);
			}
			wells[i].GetComponent<Renderer>().material.shader = Shader.Find("Sprites/Default");
		}
	 
		this.gameObject.GetComponent<Renderer>().material.shader = Shader.Find("Sprites/Default");
		lockImage.GetComponent<Renderer>().material.shader = Shader.Find("Sprites/Default");
		
		allowClicks = true;
		
		// model must already be set, as InitializeLevelImage reads model.gameCore; the flag means
		// a reused holder keeps its first thumbnail.
		if (levelImageInitialized == false) InitializeLevelImage();
		
		if (levelModel.locked) {
			lockImage.SetActive(true);
			levelImagePanel.SetActive(false);
		}
		else if (!levelModel.masteries[0].completed) {
			lockImage.SetActive(false);
			levelImagePanel.SetActive(true);
			levelImage.GetComponent<Renderer>().material.shader = Shader.Find("Unlit/GreyScale");
		}
		else {
			lockImage.SetActive(false);
			levelImagePanel.SetActive(true);
			levelImage.GetComponent<Renderer>().material.shader = Shader.Find("Sprites/Default");
		}
	}
	
	
	public void InitNotLoaded(Level lm, GameMenuModel m) {
		
		model = m;
		
		levelModel = lm;
		
		for (int i = 0; i < 5; i++) {
			stars[i].SetActive(false);
			wells[i].GetComponent<Renderer>().material.shader = Shader.Find("Unlit/GreyScale");
		}
	 	
		goCurrent.SetActive(false);
		this.gameObject.GetComponent<Renderer>().material.shader = Shader.Find("Unlit/GreyScale");
		lockImage.GetComponent<Renderer>().material.shader = Shader.Find("Unlit/GreyScale");
		
		// Cells set up this way ignore clicks until Init sets allowClicks back to true.
		allowClicks = false;
		
		lockImage.SetActive(true);
		levelImagePanel.SetActive(false);
	}
	
	
	public void SetHighestAvailable(bool highest) {
		
	 	if (highest) {
			goCurrent.SetActive (true);
			bouncing = true;
			BounceDown();
		} else {
			bouncing = false;
			goCurrent.SetActive (false);
			// Puts the marker back at BounceUp's target height so the next bounce starts from
			// 1.68.
			goCurrent.transform.localPosition = new Vector3(goCurrent.transform.localPosition.x, 1.68f, goCurrent.transform.localPosition.z);
		}
		
	 }
	
	 
 
	
	/// <summary>
	/// BounceDown and BounceUp call each other through LeanTween completion callbacks, moving
	/// between local y 2.1 and 1.68 every 0.5 seconds; clearing bouncing stops the chain at the
	/// next callback.
	/// </summary>
	void BounceDown() {
		if (bouncing) {
			Vector3 moveToPos = new Vector3(goCurrent.transform.localPosition.x, 2.1f, goCurrent.transform.localPosition.z);
		    LeanTween.moveLocal(goCurrent, moveToPos, 0.5f).setOnComplete(BounceUp);
		}
	}
	
	void BounceUp() {
		if (bouncing) {
			Vector3 moveToPos = new Vector3(goCurrent.transform.localPosition.x, 1.68f, goCurrent.transform.localPosition.z);
		    LeanTween.moveLocal(goCurrent, moveToPos, 0.5f).setOnComplete(BounceDown);
		}

	}
	
	
	void InitializeLevelImage() {
		//Determine if we need to set the level image
		Texture2D loadedImage = model.gameCore.GetIconTexture(levelModel.levelIndex);
		levelImage.GetComponent<SpriteRenderer>().sprite = Sprite.Create(loadedImage, new Rect(0, 0, loadedImage.width, loadedImage.height), new Vector2(0.5f, 0.5f));
		
		levelImageInitialized = true;
	}
	
}
