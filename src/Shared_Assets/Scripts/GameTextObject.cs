/*
 * Shows a floating text message that fades out over one second while rising one unit, then
 * destroys its own game object. Messages are kept at least half a second apart using the
 * lastTextSent time stored on the model. A message that comes too soon is delayed with Invoke
 * until that gap has passed.
 */
using UnityEngine;

public class GameTextObject : MonoBehaviour 
{
    public GameObject actionText;
    private float fadeSecondsText = 1.0f;
    private float textT;
    private float textStartTime;
    private bool fadeOutText;
    private Vector3 originalPosition;

    public void ShowMessageAndFade(HiddenScenesGameLogic model, string message)
    {
        actionText.SetActive(false);
        originalPosition = transform.position;
        actionText.GetComponent<TMPro.TextMeshPro>().SetText(message);

        if(Time.time - model.lastTextSent < 0.5f)
        {
            // Example: if the last message went out at 10.0 and it is now 10.2, lastTextSent
            // becomes 10.5 and this message appears 0.3 seconds later.
            model.lastTextSent = Time.time + (0.5f - (Time.time - model.lastTextSent)); 
            Invoke("SendAndFade", model.lastTextSent - Time.time);
        }
        else
        {
            model.lastTextSent = Time.time;
            SendAndFade();
        }
    }

    private void SendAndFade()
    {
        actionText.GetComponent<TMPro.TextMeshPro>().alpha = 1;
        actionText.SetActive(true);

        textStartTime = Time.time;
        fadeOutText = true;
    }

    void Update()
    {
        if(fadeOutText)
        {
            textT = (Time.time - textStartTime) / fadeSecondsText;
            float textAlpha = Mathf.Lerp(1.0f, 0, textT);
            actionText.GetComponent<TMPro.TextMeshPro>().alpha = textAlpha;

            float positionShift = Mathf.Lerp(originalPosition.y, originalPosition.y + 1, textT);
            transform.position = new Vector3(originalPosition.x, positionShift, originalPosition.z);

            // The object is destroyed once textT reaches 1, which is one second after SendAndFade.
            if(textAlpha <= 0)
            {
                Destroy(gameObject);
            }
            
        }
    }


} 
