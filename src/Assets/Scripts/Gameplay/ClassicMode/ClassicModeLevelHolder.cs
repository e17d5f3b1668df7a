/*
 * Sets up one level tile on the classic-mode map based on the level's lock and mastery state. Init
 * shows the lock for locked levels. For unlocked levels it shows the icon, in greyscale if none of
 * the first five masteries is completed and in full colour otherwise. InitNotLoaded greys out the
 * tile and its lock when the level's bundle is not available. The icon sprite is built from
 * gameCore's texture only the first time it is needed.
 */
using UnityEngine;

public class ClassicModeLevelHolder : MonoBehaviour
{
    public GameObject lockImage;
    public GameObject levelImagePanel;
    public GameObject levelImage;

    public Level levelModel;

    private ClassicModeModel model;

    /// <summary>
    /// Set by InitializeLevelImage so that calling Init again reuses the sprite instead of creating
    /// a new one.
    /// </summary>
    private bool levelImageInitialized;
    private bool isOver;

    public void Init(Level lm, ClassicModeModel m)
    {
        model = m;
        levelModel = lm;

        this.gameObject.GetComponent<Renderer>().material.shader = Shader.Find("Sprites/Default");
        lockImage.GetComponent<Renderer>().material.shader = Shader.Find("Sprites/Default");

        if (levelModel.locked == true)
        {
            lockImage.SetActive(true);
            levelImagePanel.SetActive(false);
        }
        else if (levelModel.masteries[0].completed == false && levelModel.masteries[1].completed == false &&
                 levelModel.masteries[2].completed == false && levelModel.masteries[3].completed == false &&
                 levelModel.masteries[4].completed == false)
        {
            // Reached for an unlocked level with masteries 0 through 4 all not completed.
            lockImage.SetActive(false);
            levelImagePanel.SetActive(true);

            if (levelImageInitialized == false)
                InitializeLevelImage();
            
            levelImage.GetComponent<Renderer>().material.shader = Shader.Find("Unlit/GreyScale");
        }
        else
        {
            lockImage.SetActive(false);
            levelImagePanel.SetActive(true);

            if (levelImageInitialized == false)
                InitializeLevelImage();

            levelImage.GetComponent<Renderer>().material.shader = Shader.Find("Sprites/Default");
        }
    }

    public void InitNotLoaded(Level lm, ClassicModeModel m)
    {
        model = m;
        levelModel = lm;

        // Greys out both the tile and the lock, and hides the icon panel whatever the level's
        // state.
        this.gameObject.GetComponent<Renderer>().material.shader = Shader.Find("Unlit/GreyScale");
        lockImage.GetComponent<Renderer>().material.shader = Shader.Find("Unlit/GreyScale");

        lockImage.SetActive(true);
        levelImagePanel.SetActive(false);
    }

    private void InitializeLevelImage()
    {
        Texture2D texture = model.gameCore.GetIconTexture(levelModel.levelIndex);
        // The pivot at (0.5, 0.5) centres the sprite on the image object.
        levelImage.GetComponent<SpriteRenderer>().sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        levelImageInitialized = true;
    }
}
