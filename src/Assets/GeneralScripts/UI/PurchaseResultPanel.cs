/*
 * Shows the outcome of a diamond purchase. Init picks the success or failure panel from the amount
 * and keeps the failure reason and the map flag. Both buttons pass that flag back to the game core
 * when they close the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PurchaseResultPanel : BasicCanvasFader
{
    public GameCore core;
    public GameObject goResultText;
    public GameObject successPanel;
    public GameObject failPanel;

    private int diamondsPurchased;
    private string errorReason;
    private bool fromLevelMap;


    public void Init(int amountPurchased, string failReason, bool fromMap)
    {
        diamondsPurchased = amountPurchased;
        errorReason = failReason;
        fromLevelMap = fromMap;

        // An amount of zero or less counts as a failure, and then the result text is left
        // unchanged.
        if (amountPurchased > 0)
        {
            successPanel.SetActive(true);
            failPanel.SetActive(false);

            goResultText.GetComponent<TextMeshProUGUI>().SetText(diamondsPurchased + " diamonds have been added to your stash!");
        }
        else
        {
            successPanel.SetActive(false);
            failPanel.SetActive(true);
        }
    }

    public void ClickBackToGame()
    {
        core.ClickClosePurchaseResult(fromLevelMap);
    }


    public void ClickEmailUs()
    {
        string email = "support@gamestudio.example";
        string subject = MyEscapeURL("Beautiful Blocks: purchase error");
        string body = MyEscapeURL("Error Details:\r\n" + errorReason);
        // Opens a mailto link with the escaped subject and body, then closes the panel the same
        // way the back button does.
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);

        core.ClickClosePurchaseResult(fromLevelMap);
    }

    string MyEscapeURL(string url)
    {
        // EscapeURL encodes spaces as plus signs, which mailto links do not decode, so they are
        // replaced with %20.
        return WWW.EscapeURL(url).Replace("+", "%20");
    }
}
