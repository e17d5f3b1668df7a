/*
 * Drives one super chest on the map. Init shows the chest either as already opened, greyed and not
 * clickable, or with a star progress bar. AnimateOpen starts a shake coroutine through
 * ShakeGameObject. Update watches the shaking and wasShaking flags and, on the frame the coroutine
 * ends, calls FinishOpeningChest. That method grants random coins and diamonds, saves them, and
 * tweens the reward text upward while fading it. When the fade completes, the chest is greyed out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using TMPro;

public class SuperChest : MonoBehaviour
{
    public GameMenuModel model;
    public GameObject chestImage;
    public GameObject chestText;
    public GameObject goProgressInner;
    public GameObject progressPanel;
    public GameObject resultsPanel;
    public GameObject coinsText;
    public GameObject diamondsText;
    public GameObject coin;
    public GameObject diamond;

    public Sprite chestOpened;
    public ParticleSystem starParticles;
    public ParticleSystem poofParticles;

    /// <summary>
    /// Map index starting at 1; Init reads superChestsUnlocked at index minus one.
    /// </summary>
    public int chestIndex;
    /// <summary>
    /// shaking is true only while the coroutine runs, but wasShaking stays true until
    /// FinishOpeningChest clears it, so together they mark the frame the shake ends.
    /// </summary>
    bool shaking;
    bool wasShaking;
    bool isOver;
    /// <summary>
    /// Set false once the chest is opened or rewarded; this class never reads it.
    /// </summary>
    public bool allowClicks = true;

    public void Init(int index)
    {
        chestIndex = index;

        int numStars = model.gameCore.GetStarCountInMap(index);

        if (GamePersistence.current.superChestsUnlocked[index-1])
        {
            chestImage.GetComponent<SpriteRenderer>().sprite = chestOpened;
            // Renderer.material gives this chest its own material instance, so the greyscale
            // shader does not affect other renderers.
            chestImage.GetComponent<Renderer>().material.shader = Shader.Find("Unlit/GreyScale");

            resultsPanel.SetActive(false);
            progressPanel.SetActive(false);
            poofParticles.gameObject.SetActive(false);
            starParticles.gameObject.SetActive(false);
            allowClicks = false;
        }
        else
        {
            resultsPanel.SetActive(false);
            starParticles.gameObject.SetActive(false);
            poofParticles.gameObject.SetActive(false);

            chestText.GetComponent<TextMeshPro>().SetText(numStars.ToString() + " / " + GameSettings.GAME_STARS_PER_SUPER_CHEST);

            progressPanel.SetActive(true);
            allowClicks = true;

            // The float cast avoids integer division. For example, a star count of half the
            // threshold gives 0.5 and an x scale of 0.95; extra stars clamp at 1, so the bar never
            // exceeds 1.9.
            float percentageComplete = ((float)numStars / GameSettings.GAME_STARS_PER_SUPER_CHEST);
            if (percentageComplete > 1)
                percentageComplete = 1;
            goProgressInner.GetComponent<Transform>().localScale = new Vector3(percentageComplete * 1.9f, 3.7f, 1f);

            // Star particles appear only when the chest has enough stars to be opened.
            if (numStars >= GameSettings.GAME_STARS_PER_SUPER_CHEST)
            {
                starParticles.gameObject.SetActive(true);
            }
        }
    }

    public void AnimateOpen()
    {
        // With a duration of 2 and a damping point of 1, the shake lasts about two seconds; the 2D
        // flag keeps z fixed and rotates only around the z axis.
        ShakeGameObject(chestImage, 2f, 1f, true);
        progressPanel.SetActive(false);
    }

    private void Update()
    {
        // FinishOpeningChest clears wasShaking, so it runs once per shake.
        if (wasShaking && !shaking)
        {
            FinishOpeningChest();
        }
    }

    void FinishOpeningChest()
    {
        wasShaking = false;
        shaking = false;

        chestImage.GetComponent<SpriteRenderer>().sprite = chestOpened;
        model.gameCore.PlaySound(GameCore.SOUND_WIN_BIG);

        // reset particles
        starParticles.Stop();
        starParticles.gameObject.SetActive(false);
        poofParticles.gameObject.SetActive(true);
        poofParticles.Play();

        int coinsToAdd = 0;
        int diamondsToAdd = 1;
        int activeSetCount = 0;
        for (int i = 0; i < GamePersistence.current.levels.Length; i++)
        {
            Level lvl = GamePersistence.current.levels[i];
            if (!lvl.locked)
                activeSetCount += 1;
        }
        
        // Each unlocked level after the first adds 10000. With 3 unlocked levels multCoins is
        // 20000; with exactly 1 it would be 0, so it falls back to 10000.
        int multCoins = (10000 * (activeSetCount-1));
        if (multCoins == 0)
            multCoins = 10000;

        // Integer Random.Range excludes the maximum, so with multCoins of 20000 the coins fall
        // between 60000 and 99999.
        coinsToAdd = Mathf.RoundToInt(Random.Range(multCoins * 3, multCoins * 5));
        // The upper bound 3 is excluded, so the reward is 1 or 2 diamonds.
        diamondsToAdd = Random.Range(1, 3);

        model.gameCore.LogResource(GameAnalyticsSDK.GAResourceFlowType.Source, "reward", "superChest", coinsToAdd, "coins");
        model.gameCore.LogResource(GameAnalyticsSDK.GAResourceFlowType.Source, "reward", "superChest", diamondsToAdd, "diamonds");

        GamePersistence.current.totalCoins += coinsToAdd;
        GamePersistence.current.totalDiamonds += diamondsToAdd;


        // Saves before the displays are refreshed so the persisted totals already include the
        // reward.
        SaveLoad.Save();

        model.UpdateDiamondDisplay(true);
        model.UpdateCoinDisplay(true, true);

        coinsText.GetComponent<TextMeshPro>().SetText("+" + coinsToAdd.ToString("n0"));
        diamondsText.GetComponent<TextMeshPro>().SetText("+" + diamondsToAdd.ToString("n0"));

        resultsPanel.SetActive(true);

        // Both tweens last 4 seconds: the panel drifts to local y 1 while the value tween fades
        // the text and icons from 1 to 0, then ChestFadeComplete hides it.
        LeanTween.moveLocalY(resultsPanel, 1f, 4f);
        LeanTween.value(resultsPanel, 1f, 0f, 4)
                 .setOnUpdate((float val) => { UpdateResultsAlpha(val); })
                 .setOnComplete(ChestFadeComplete);

        allowClicks = false;
    }

    void UpdateResultsAlpha(float val)
    {
        coinsText.GetComponent<TextMeshPro>().alpha = val;
        diamondsText.GetComponent<TextMeshPro>().alpha = val;
        // Color is a struct, so only the alpha changes by building a new Color from the current
        // red, green and blue.
        coin.GetComponent<SpriteRenderer>().color = new Color(coin.GetComponent<SpriteRenderer>().color.r, coin.GetComponent<SpriteRenderer>().color.g, coin.GetComponent<SpriteRenderer>().color.b, val);
        diamond.GetComponent<SpriteRenderer>().color = new Color(diamond.GetComponent<SpriteRenderer>().color.r, diamond.GetComponent<SpriteRenderer>().color.g, diamond.GetComponent<SpriteRenderer>().color.b, val);
    }

    void ChestFadeComplete()
    {
        chestImage.GetComponent<Renderer>().material.shader = Shader.Find("Unlit/GreyScale");
        resultsPanel.SetActive(false);
        poofParticles.gameObject.SetActive(false);
    }



    IEnumerator ShakeGameObjectCOR(GameObject objectToShake, float totalShakeDuration, float decreasePoint, bool objectIs2D = false)
    {
        if (decreasePoint >= totalShakeDuration)
        {
            Debug.LogError("decreasePoint must be less than totalShakeDuration...Exiting");
            yield break;
        }


        Transform objTransform = objectToShake.transform;
        // The rest position and rotation are restored after the shake; position is local but
        // rotation is in world space.
        Vector3 defaultPos = objTransform.localPosition;
        Quaternion defaultRot = objTransform.rotation;

        float counter = 0;

        // Phase one jitters at full strength, 0.1 units and 4 degrees either way, until counter
        // reaches decreasePoint.
        while (counter < totalShakeDuration)
        {
            counter += Time.deltaTime;

            float decreaseSpeed = .1f;
            float decreaseAngle = 4f;

            if (objectIs2D)
            {
                Vector3 nPos = defaultPos + Random.insideUnitSphere * decreaseSpeed;
                // Keeps the 2D sprite on its original depth.
                nPos.z = defaultPos.z;
                objTransform.localPosition = nPos;
                objTransform.rotation = defaultRot * Quaternion.AngleAxis(Random.Range(-decreaseAngle, decreaseAngle), new Vector3(0f, 0f, 1f));
            }
            else
            {
                objTransform.localPosition = defaultPos + Random.insideUnitSphere * decreaseSpeed;
                objTransform.rotation = defaultRot * Quaternion.AngleAxis(Random.Range(-decreaseAngle, decreaseAngle), new Vector3(1f, 1f, 1f));
            }

            yield return null;

            // Phase two resets counter and lerps both amplitudes down to zero over another
            // decreasePoint seconds, then breaks out. The total is about twice decreasePoint, and
            // totalShakeDuration only bounds phase one.
            if (counter >= decreasePoint)
            {
                counter = 0f;

                while (counter <= decreasePoint)
                {
                    counter += Time.deltaTime;

                    decreaseSpeed = Mathf.Lerp(.1f, .0f, counter / decreasePoint);
                    decreaseAngle = Mathf.Lerp(4f, 0f, counter / decreasePoint);

                    if (objectIs2D)
                    {
                        Vector3 nPos = defaultPos + Random.insideUnitSphere * decreaseSpeed;
                        nPos.z = defaultPos.z;
                        objTransform.localPosition = nPos;
                        objTransform.rotation = defaultRot * Quaternion.AngleAxis(Random.Range(-decreaseAngle, decreaseAngle), new Vector3(0f, 0f, 1f));
                    }
                    else
                    {
                        objTransform.localPosition = defaultPos + Random.insideUnitSphere * decreaseSpeed;
                        objTransform.rotation = defaultRot * Quaternion.AngleAxis(Random.Range(-decreaseAngle, decreaseAngle), new Vector3(1f, 1f, 1f));
                    }

                    yield return null;
                }
                break;
            }
        }

        objTransform.localPosition = defaultPos;
        objTransform.rotation = defaultRot;
        // Clearing shaking here is what lets Update call FinishOpeningChest.
        shaking = false;

    }

    private void ShakeGameObject(GameObject objectToShake, float shakeDuration, float decreasePoint, bool objectIs2D = false)
    {
        // A second call while a shake is running is ignored.
        if (shaking)
        {
            return;
        }

        shaking = true;
        wasShaking = true;

        StartCoroutine(ShakeGameObjectCOR(objectToShake, shakeDuration, decreasePoint, objectIs2D));
    }
}
