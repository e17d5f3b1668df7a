/*
 * Lays out the scrolling level map and the classic and gallery level-selection grids, and
 * cross-fades background music as the player moves between map parts. A subclass's InitConfig must
 * set TOTAL_ART_SETS and then call InitBase, which sizes the map to the screen, computes its
 * vertical scroll range and files named map children into indexed arrays. The two grids are built
 * on the first call to their Update method, with 20 levels per art set. UpdateCurrentMap chooses
 * which tracks fade and stamps a shared start time, and UpdateMusic, called each frame, moves both
 * fades along from that time.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseGameConfig : MonoBehaviour
{
    public GameCore gameCore;

    /// <summary>
    /// One track per map part: map n plays bgMusics[n - 1], so the order must follow the map
    /// numbering.
    /// </summary>
    public AudioSource[] bgMusics;
    /// <summary>
    /// InitBase reads only the first entry (width, scale, top limit) and the last entry (bottom
    /// limit), so these two define the scroll range.
    /// </summary>
    public GameObject[] levelMaps;
    /// <summary>
    /// InitBase replaces levelHolders, mapLocks and superChests with new arrays filled from
    /// goMapHolder's children, so any inspector values in these three are dropped.
    /// </summary>
    public GameObject[] levelHolders;
    public GameObject[] mapLocks;
    public GameObject[] superChests;

    /// <summary>
    /// Built one prefab instance per level, where slot i shows GamePersistence.current.levels[i].
    /// </summary>
    public GameObject[] classicLevelHolders;
    public GameObject[] galleryLevelHolders;


    public Sprite titleGraphic;

    public GameObject goMapHolder;
    public GameObject goClouds;

    public GameObject goClassicModeLevelHolder;
    public GameObject goGalleryLevelHolder;

    public GameObject goWoodBackground;

    public GameObject prefabClassicModeLevelHolder;
    public GameObject prefabGalleryModeLevelHolder;
    

    /// <summary>
    /// Filled by the subclass with one effect name per level, 20 per art set.
    /// </summary>
    public string[] liveEffects;

    public int GAME_MENU_ART_INDEX;
    public int SETS_INCLUDED_IN_GAME;
    /// <summary>
    /// Must be set before InitBase runs and must be at least 1, because InitBase sizes mapLocks as
    /// TOTAL_ART_SETS - 1 and divides the scroll range by this count.
    /// </summary>
    public int TOTAL_ART_SETS;

    public string GAME_PACKAGE_NAME;
    public bool GAME_IS_AMAZON;
    public string[] ASSET_BUNDLE_ICON_NAMES;
    public string[] ASSET_BUNDLE_ICON_HASH;
    public string[] ASSET_BUNDLE_SET_NAMES;
    public string[] ASSET_BUNDLE_SET_HASH;


    /// <summary>
    /// Visible world size: the height is twice the orthographic size, and the width is that height
    /// scaled by the screen aspect.
    /// </summary>
    public Vector2 WorldUnitsInCamera = new Vector2();
    /// <summary>
    /// Screen pixels per world unit on each axis.
    /// </summary>
    public Vector2 WorldToPixelAmount = new Vector2();

    /// <summary>
    /// Length of every cross-fade; UpdateMusic divides elapsed time by it, so it must stay above
    /// zero.
    /// </summary>
    private float fadeSeconds = 1f;
    /// <summary>
    /// The fading-out and fading-in tracks stay null while no fade runs, and UpdateMusic releases
    /// each one once it reaches its end volume.
    /// </summary>
    private AudioSource fadingOut;
    private AudioSource fadingIn;

    // fade timer
    private float t;
    /// <summary>
    /// Time.time at the last map change; both fades measure from it, so they run in step.
    /// </summary>
    private float startTime;

    /// <summary>
    /// Vertical scroll limits of the map holder in world units; mapSize is one art set's share of
    /// that range.
    /// </summary>
    public float mapMaxY;
    public float mapMinY;
    public float mapSize;

    /// <summary>
    /// Scroll limits of the classic grid, set when the grid is built.
    /// </summary>
    public float classicMapMaxY = 0.0f;
    public float classicMapMinY = 0.0f;

    public float galleryMapMaxY = 0.0f;
    public float galleryMapMinY = 0.0f;

    /// <summary>
    /// Make the grids build only once; the Update methods check these flags.
    /// </summary>
    private bool classicLevelHoldersInitialized = false;
    private bool galleryLevelHoldersInitialized = false;

    /// <summary>
    /// Overridden per game to assign the constants and call InitBase.
    /// </summary>
    public virtual void InitConfig()
    {

    }
    protected void InitBase()
    {
        // Example: orthographic size 5 on a 1080x1920 screen gives 10 units tall and 5.625 wide,
        // so 192 pixels per unit on both axes.
        WorldUnitsInCamera.y = (Camera.main.orthographicSize * 2f);
        WorldUnitsInCamera.x = (WorldUnitsInCamera.y * Screen.width) / Screen.height;

        WorldToPixelAmount.x = (Screen.width) / WorldUnitsInCamera.x;
        WorldToPixelAmount.y = (Screen.height) / WorldUnitsInCamera.y;

        float lvlMapWidthPixels = levelMaps[0].GetComponent<Renderer>().bounds.size.x * WorldToPixelAmount.x;

        // Scales the map so the first map fills the screen width exactly; the clouds get the same
        // scale so they stay aligned with it.
        float mapScale = Screen.width / lvlMapWidthPixels;
        goMapHolder.transform.localScale = new Vector3(mapScale, mapScale, mapScale);

        goClouds.transform.localScale = new Vector3(mapScale, mapScale, mapScale);

        // Half the amount by which the first map is taller than the view; the holder starts at
        // this Y.
        mapMaxY = (levelMaps[0].GetComponent<Renderer>().bounds.size.y - WorldUnitsInCamera.y) / 2;
        // The same measure for the last map, offset by that map's own Y and negated, gives the
        // other end of the range.
        mapMinY = ((levelMaps[levelMaps.Length - 1].GetComponent<Renderer>().bounds.size.y - WorldUnitsInCamera.y) / 2 + levelMaps[levelMaps.Length - 1].transform.position.y) * -1;
        // Example: limits 10 and -30 with 5 sets give 8 units per set.
        mapSize = Mathf.Abs(mapMaxY - mapMinY) / TOTAL_ART_SETS;

        goMapHolder.transform.position = new Vector3(0, mapMaxY, 0);


        Debug.Log("Extents: " + mapMaxY + " to " + mapMinY);
        Debug.Log("Map Size: " + mapSize);



        // AUDIO

        fadingIn = null;
        // Clears any fade that was in progress before init.
        fadingOut = null;


        // LEVEL HOLDERS

        levelHolders = new GameObject[TOTAL_ART_SETS * 20];
        // Slots: 20 level holders per set, one chest per set, and one lock fewer than the number
        // of sets.
        mapLocks = new GameObject[TOTAL_ART_SETS - 1];
        superChests = new GameObject[TOTAL_ART_SETS];

        GameObject go;
        int index;

        // A bare name such as "SuperChestSprite" goes to slot 0, and "SuperChestSprite (3)" goes
        // to slot 3, parsed from the text between the first "(" and the first ")"; children with
        // other names are ignored, and an index past the array end throws.
        for (int i = 0; i < goMapHolder.transform.childCount; i++)
        {
            go = goMapHolder.transform.GetChild(i).gameObject;

            // The length check keeps Substring from throwing on names shorter than the prefix.
            if (go.name.Length >= "MapLockSprite".Length && go.name.Substring(0, "MapLockSprite".Length) == "MapLockSprite")
            {

                if (go.name == "MapLockSprite")
                {
                    mapLocks[0] = go;
                }
                else
                {
                    index = int.Parse(go.name.Substring((go.name.IndexOf("(", System.StringComparison.Ordinal) + 1), go.name.IndexOf(")", System.StringComparison.Ordinal) - go.name.IndexOf("(", System.StringComparison.Ordinal) - 1));
                    mapLocks[index] = go;
                }
            }
            else if (go.name.Length >= "SuperChestSprite".Length && go.name.Substring(0, "SuperChestSprite".Length) == "SuperChestSprite")
            {
                if (go.name == "SuperChestSprite")
                {
                    superChests[0] = go;
                }
                else
                {
                    index = int.Parse(go.name.Substring((go.name.IndexOf("(", System.StringComparison.Ordinal) + 1), go.name.IndexOf(")", System.StringComparison.Ordinal) - go.name.IndexOf("(", System.StringComparison.Ordinal) - 1));
                    superChests[index] = go;
                }
            }
            else if (go.name.Length >= "LevelHolderSprite".Length && go.name.Substring(0, "LevelHolderSprite".Length) == "LevelHolderSprite")
            {
                if (go.name == "LevelHolderSprite")
                {
                    levelHolders[0] = go;
                }
                else
                {
                    index = int.Parse(go.name.Substring((go.name.IndexOf("(", System.StringComparison.Ordinal) + 1), go.name.IndexOf(")", System.StringComparison.Ordinal) - go.name.IndexOf("(", System.StringComparison.Ordinal) - 1));
                    levelHolders[index] = go;
                }
            }

        }
    }

    /// <summary>
    /// Lays the holders out four to a row, then records how tall the grid turned out.
    /// </summary>
    public void InitializeClassicLevelHolders()
    {
        classicLevelHoldersInitialized = true;

        float levelHolderSpriteWidth = prefabClassicModeLevelHolder.GetComponent<SpriteRenderer>().bounds.size.x;
        float levelHolderSpriteHeight = prefabClassicModeLevelHolder.GetComponent<SpriteRenderer>().bounds.size.y;
        // Starting at -1.5 steps puts the four column centres at -1.5, -0.5, 0.5 and 1.5 steps,
        // centred on the parent.
        float levelHolerSpriteStartX = 3 * (levelHolderSpriteWidth + GameSettings.LEVEL_HOLDER_SPACER) * -0.5f;
        float levelHolerSpriteStartY = levelHolderSpriteHeight * -1.5f;

        Vector3 spritePos;
        // Width over height of the view, for example 5.625 / 10 = 0.5625.
        float localScale = WorldUnitsInCamera.x / WorldUnitsInCamera.y;
        goClassicModeLevelHolder.transform.localScale = new Vector3(localScale, localScale, localScale);

        classicLevelHolders = new GameObject[TOTAL_ART_SETS * 20];

        int numXPlaced = 0;
        int numYPlaced = 0;

        for (int i = 0; i < classicLevelHolders.Length; i++)
        {
            spritePos = new Vector3(levelHolerSpriteStartX + (numXPlaced) * (levelHolderSpriteWidth + GameSettings.LEVEL_HOLDER_SPACER), levelHolerSpriteStartY + (-1f * numYPlaced) * (levelHolderSpriteHeight + GameSettings.LEVEL_HOLDER_SPACER), 0);

            GameObject go = Object.Instantiate(prefabClassicModeLevelHolder, spritePos, Quaternion.identity) as GameObject;
            go.transform.SetParent(goClassicModeLevelHolder.transform, false);
            // Every holder starts in the not-loaded state; UpdateClassicLevelHolders later
            // switches the levels whose bundle is loaded.
            go.GetComponent<ClassicModeLevelHolder>().InitNotLoaded(GamePersistence.current.levels[i], gameCore.modelClassicMode);

            classicLevelHolders[i] = go;

            numXPlaced++;
            // Once the fourth column is placed, placement wraps to the next row.
            if (numXPlaced > 3)
            {
                numXPlaced = 0;
                numYPlaced++;
            }
        }

        // The wrap after the last holder is counted, so 100 levels give numYPlaced = 25 and a
        // maximum of 5 + 25 * height * scale.
        classicMapMaxY = 5f + levelHolderSpriteHeight * numYPlaced * localScale;
        classicMapMinY = 5f;
    }

    /// <summary>
    /// Same layout as the classic grid, using the gallery prefab and GalleryItemHolder.
    /// </summary>
    public void InitializeGalleryLevelHolders()
    {
        galleryLevelHoldersInitialized = true;

        float levelHolderSpriteWidth = prefabGalleryModeLevelHolder.GetComponent<SpriteRenderer>().bounds.size.x;
        float levelHolderSpriteHeight = prefabGalleryModeLevelHolder.GetComponent<SpriteRenderer>().bounds.size.y;
        float levelHolerSpriteStartX = 3 * (levelHolderSpriteWidth + GameSettings.LEVEL_HOLDER_SPACER) * -0.5f;
        float levelHolerSpriteStartY = levelHolderSpriteHeight * -1.5f;


        Vector3 spritePos;
        float localScale = WorldUnitsInCamera.x / WorldUnitsInCamera.y;
        goGalleryLevelHolder.transform.localScale = new Vector3(localScale, localScale, localScale);

        galleryLevelHolders = new GameObject[TOTAL_ART_SETS * 20];

        int numXPlaced = 0;
        int numYPlaced = 0;

        for (int i = 0; i < galleryLevelHolders.Length; i++)
        {
            spritePos = new Vector3(levelHolerSpriteStartX + (numXPlaced) * (levelHolderSpriteWidth + GameSettings.LEVEL_HOLDER_SPACER), levelHolerSpriteStartY + (-1f * numYPlaced) * (levelHolderSpriteHeight + GameSettings.LEVEL_HOLDER_SPACER), 0);

            GameObject go = Object.Instantiate(prefabGalleryModeLevelHolder, spritePos, Quaternion.identity) as GameObject;
            go.transform.SetParent(goGalleryLevelHolder.transform, false);
            go.GetComponent<GalleryItemHolder>().Init(GamePersistence.current.levels[i], gameCore.modelGallery);

            galleryLevelHolders[i] = go;

            numXPlaced++;
            if (numXPlaced > 3)
            {
                numXPlaced = 0;
                numYPlaced++;
            }
        }

        galleryMapMaxY = 5f + levelHolderSpriteHeight * numYPlaced * localScale;
        galleryMapMinY = 5f;
    }

    public void ShowClassicLevelSelection(bool bShow)
    {
        goClassicModeLevelHolder.SetActive(bShow);
    }

    public void ShowGalleryLevelSelection(bool bShow)
    {
        goGalleryLevelHolder.SetActive(bShow);
    }

    public void ShowWoodBackground(bool bShow)
    {
        goWoodBackground.SetActive(bShow);
    }

    /// <summary>
    /// Builds the grid on first use, then re-initialises each holder according to whether its
    /// bundle is loaded.
    /// </summary>
    public void UpdateClassicLevelHolders()
    {
        if (!classicLevelHoldersInitialized)
        {
            InitializeClassicLevelHolders();
        }

        GameObject go;
        int bundleIndex;


        for (int i = 0; i < classicLevelHolders.Length; i++)
        {
            go = classicLevelHolders[i];

            // Integer division already floors: level 45 falls in bundle 2. bundleState therefore
            // needs one entry per art set.
            bundleIndex = (Mathf.FloorToInt(i / 20));

            if (gameCore.bundleState[bundleIndex] == GameSettings.BUNDLE_STATE_LOADED)
            {
                go.GetComponent<ClassicModeLevelHolder>().Init(GamePersistence.current.levels[i], gameCore.modelClassicMode);
            }
            else
            {
                go.GetComponent<ClassicModeLevelHolder>().InitNotLoaded(GamePersistence.current.levels[i], gameCore.modelClassicMode);
            }


        }
    }

    /// <summary>
    /// Builds on first use; each gallery holder refreshes itself without any bundle check here.
    /// </summary>
    public void UpdateGalleryLevelHolders()
    {
        if (!galleryLevelHoldersInitialized)
        {
            InitializeGalleryLevelHolders();
        }

        GameObject go;
        for (int i = 0; i < galleryLevelHolders.Length; i++)
        {
            go = galleryLevelHolders[i];
            go.GetComponent<GalleryItemHolder>().UpdateHolder();
        }
    }


    /// <summary>
    /// Mathf.Lerp clamps t to 0..1, so once fadeSeconds have passed each volume sits at its end
    /// value and the track is released; with both tracks null, nothing happens.
    /// </summary>
    public void UpdateMusic()
    {
        float gvol;
        // fading in
        if (fadingIn != null)
        {
            t = (Time.time - startTime) / fadeSeconds;
            gvol = Mathf.Lerp(0.0f, gameCore.volumeBG, t);
            fadingIn.volume = gvol;

            // The comparison succeeds only when t reaches 1; if volumeBG is 0, the track is
            // released on the first frame.
            if (gvol >= gameCore.volumeBG)
            {
                fadingIn = null;
            }
        }

        // fading out
        if (fadingOut != null)
        {
            t = (Time.time - startTime) / fadeSeconds;
            gvol = Mathf.Lerp(gameCore.volumeBG, 0.0f, t);
            fadingOut.volume = gvol;

            if (gvol <= 0)
            {
                fadingOut = null;
            }
        }
    }

    public void HideMap()
    {
        goMapHolder.SetActive(false);
        goClouds.SetActive(false);
    }

    public void ShowMap()
    {
        goMapHolder.SetActive(true);
        goClouds.SetActive(true);
    }

    /// <summary>
    /// Clamps 0 up to 1 and anything above TOTAL_ART_SETS down to it (7 becomes 5 with five sets);
    /// when the map is unchanged, nothing happens.
    /// </summary>
    public void UpdateCurrentMap(int mapIndex)
    {
        if (mapIndex == 0)
            mapIndex = 1;

        if (mapIndex > TOTAL_ART_SETS)
            mapIndex = TOTAL_ART_SETS;

        if (mapIndex != gameCore.currentMap)
        {
            Debug.Log("Change to part: " + mapIndex);

            // Maps are 1-based and tracks 0-based: the old map's track fades out, the new map's
            // track fades in, and every other track is muted at once.
            for (int i = 0; i < bgMusics.Length; i++)
            {
                if (i == gameCore.currentMap - 1)
                {
                    fadingOut = bgMusics[gameCore.currentMap - 1];
                }
                else if (i == mapIndex - 1)
                {
                    fadingIn = bgMusics[mapIndex - 1];
                }
                else
                {
                    bgMusics[i].volume = 0;
                }
            }

            gameCore.SetCurrentMap(mapIndex);
            // Resetting the time here restarts both fades from zero, including on a change made
            // during a fade.
            startTime = Time.time;
        }
    }
}
