/*
 * One tile in the gallery grid. Init links it to a level and the GalleryModel, and UpdateHolder
 * shows either a lock panel or the level's icon, following levelModel.locked.
 */
using UnityEngine;
using UnityEngine.UI;

public class GalleryItemHolder : MonoBehaviour {

	public GameObject levelImage;
	public GameObject lockPanel;

	private bool levelImageInitialized;
	private bool isOver;

    public Level levelModel;
    public GalleryModel galleryModel;

    public void Init(Level level, GalleryModel model) {
        this.levelModel = level;
        this.galleryModel = model;
    }

    public void UpdateHolder() {
        if (!this.levelModel.locked) {
            this.lockPanel.SetActive(false);
            this.levelImage.SetActive(true);
            // The icon sprite is built once, the first time the level is seen unlocked, from
            // gameCore's icon texture with a centred pivot.
            if (!this.levelImageInitialized) {
                this.InitializeLevelImage();
            }
        } else {
            this.lockPanel.SetActive(true);
            this.levelImage.SetActive(false);
        }
    }

	private void InitializeLevelImage() {
        Texture2D iconTexture = this.galleryModel.gameCore.GetIconTexture(this.levelModel.levelIndex);

        this.levelImage.GetComponent<SpriteRenderer>().sprite = Sprite.Create(iconTexture, new Rect(0, 0, iconTexture.width, iconTexture.height), new Vector2(0.5f, 0.5f));

        this.levelImageInitialized = true;
	}

}
