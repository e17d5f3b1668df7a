/*
 * Drives one gate on the map. Init checks the gate's mapsUnlocked entry. An open gate gets the
 * opened sprite and no longer takes clicks. A closed gate shows its star count against the target,
 * a scaled progress bar, and star particles once the target is met. AnimateOpen shakes the lock
 * sprite. When the shake ends, Update sees the change through the shaking and wasShaking pair,
 * then swaps in the opened sprite, plays the unlock sound and turns clicks off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class MapLock : MonoBehaviour
{
    public GameMenuModel model;

    public GameObject lockImage;
    public GameObject lockText;
    public Sprite lockOpened;
    public ParticleSystem starParticles;
    public GameObject goProgressInner;
    public GameObject progressPanel;

    public int lockIndex;
    private bool shaking;
    /// <summary>
    /// Stays true after a shake ends until Update finishes the opening. The pair marks the frame
    /// the shake stops.
    /// </summary>
    private bool wasShaking;
    public bool allowClicks;
    private bool isOver;

    public void Init(int index)
    {
        lockIndex = index;

        Debug.Log("MapLock::Init - index: " + index + " unlocked: " + GamePersistence.current.mapsUnlocked[index-1]);
        //update lock image based on what is currently available
        int starCount = model.gameCore.GetStarCountInMap(index);
        
        // Gate indices are 1-based, so gate i reads mapsUnlocked[i - 1]. An index of 0 would
        // throw.
        if (GamePersistence.current.mapsUnlocked[index - 1])
        {
            starParticles.Stop();
            starParticles.gameObject.SetActive(false);
            lockImage.GetComponent<SpriteRenderer>().sprite = lockOpened;
            progressPanel.SetActive(false);
            allowClicks = false;
        }
        else
        {
            lockText.GetComponent<TextMeshPro>().SetText(starCount + " / " + GameSettings.GAME_STARS_PER_MAP_LOCK);

            //set up progress bar
            progressPanel.SetActive(true);
            allowClicks = true;
            starParticles.gameObject.SetActive(false);
            
            // The float cast avoids integer division, which would give 0 for any partial count.
            float progress = (float)starCount / GameSettings.GAME_STARS_PER_MAP_LOCK;
            // Capping at 1 keeps extra stars from stretching the bar past full width.
            if (progress > 1)
                progress = 1;

            // A full bar is 1.9 units wide, so half the needed stars gives 0.95.
            goProgressInner.GetComponent<Transform>().localScale = new Vector3(1.9f * progress, 3.7f, 1);

            if (progress >= 1f)
                starParticles.gameObject.SetActive(true);
        }

    }

    public void AnimateOpen()
    {

        // With a total of 3 and a decrease point of 1, the shake runs about 1 second at full
        // strength, then about 1 second fading out. The fade loop breaks out before the 3-second
        // total is reached.
        ShakeGameObject(lockImage, 3f, 1f, true);
        progressPanel.SetActive(false);
    }

    private void Update()
    {
        // ShakeGameObject sets both flags and the coroutine clears only shaking, so this runs
        // once, on the first frame after the shake ends.
        if (wasShaking && !shaking)
        {
            FinishOpeningLock();
        }
    }

    private void FinishOpeningLock()
    {
        wasShaking = false;
        shaking = false;
        lockImage.GetComponent<SpriteRenderer>().sprite = lockOpened;
        model.gameCore.PlaySound(GameCore.SOUND_UNLOCK);
        starParticles.Stop();
        starParticles.gameObject.SetActive(false);
        allowClicks = false;
        
    }

    private void LockFadeComplete()
    {
        gameObject.SetActive(false);
    }
    private IEnumerator ShakeGameObjectCOR(GameObject objectToShake, float totalShakeDuration, float decreasePoint, bool objectIs2D = false)
    {
        // Here the object is left untouched and the coroutine ends at once.
        if (decreasePoint >= totalShakeDuration)
        {
            Debug.LogError("decreasePoint must be less than totalShakeDuration...Exiting");
            yield break;
        }

        Transform objTransform = objectToShake.transform;
        Vector3 defaultPos = objTransform.localPosition;
        Quaternion defaultRot = objTransform.rotation;
        float counter = 0f;
       
        while (counter < totalShakeDuration)
        {
            counter += Time.deltaTime;
            float decreaseSpeed = 0.1f;
            float decreaseAngle = 4f;

            // In 2D the depth stays fixed and the tilt is only about Z. In 3D the position jitters
            // on all axes and the tilt is about the (1,1,1) axis.
            if (objectIs2D)
            {
                // Full-strength jitter is up to 0.1 units of offset and up to 4 degrees of tilt.
                Vector3 newPos = defaultPos + UnityEngine.Random.insideUnitSphere * decreaseSpeed;
                newPos.z = defaultPos.z;
                objTransform.localPosition = newPos;
                objTransform.rotation = defaultRot * Quaternion.AngleAxis(UnityEngine.Random.Range(-4f, 4f), new Vector3(0, 0, 1));
            }
            else
            {
                objTransform.localPosition = defaultPos + UnityEngine.Random.insideUnitSphere * decreaseSpeed;
                objTransform.rotation = defaultRot * Quaternion.AngleAxis(UnityEngine.Random.Range(-4f, 4f), new Vector3(1, 1, 1));
            }
                
            yield return null;

            // The counter restarts, and over another decreasePoint seconds the offset and tilt
            // ease linearly to zero.
            if (counter >= decreasePoint)
            {
                counter = 0f;

                while (counter <= decreasePoint)
                {
                    counter += Time.deltaTime;
                    decreaseSpeed = Mathf.Lerp(0.1f, 0f, (counter / decreasePoint));
                    decreaseAngle = Mathf.Lerp(4f, 0f, (counter / decreasePoint));

                     if (objectIs2D)
                    {
                        Vector3 newPos = defaultPos + UnityEngine.Random.insideUnitSphere * decreaseSpeed;
                        newPos.z = defaultPos.z;
                        objTransform.localPosition = newPos;
                        objTransform.rotation = defaultRot * Quaternion.AngleAxis(UnityEngine.Random.Range(-decreaseAngle, decreaseAngle), new Vector3(0, 0, 1));
                    }
                    else
                    {
                        objTransform.localPosition = defaultPos + UnityEngine.Random.insideUnitSphere * decreaseSpeed;
                        objTransform.rotation = defaultRot * Quaternion.AngleAxis(UnityEngine.Random.Range(-decreaseAngle, decreaseAngle), new Vector3(1, 1, 1));
                    }
                    yield return null;
                }

                break;
            }
        }

        // Restoring the saved pose makes the lock end exactly where it started.
        objTransform.localPosition = defaultPos;
        objTransform.rotation = defaultRot;

        
        shaking = false;
    }

    private void ShakeGameObject(GameObject objectToShake, float shakeDuration, float decreasePoint, bool objectIs2D = false)
    {
        // Calls made while a shake is running are ignored.
        if (shaking)
            return;
        shaking = true;
        wasShaking = true;
        StartCoroutine(ShakeGameObjectCOR(objectToShake, shakeDuration, decreasePoint, objectIs2D));
    }
}
