/*
 * Runs the shop panel, which shows either a diamond-purchase panel or a diamonds-to-coins exchange
 * panel. InitPanel picks which one and resets the exchange state. SlideDiamonds prices the
 * slider's diamond count in coins, based on how many levels are unlocked. DoTransfer passes the
 * diamonds and coins to GameCore and then resets the panel. Purchases, closing the shop and the
 * offer wall are handed straight to GameCore.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GameShopPanel : BasicCanvasFader
{
    public GameCore core;

    public GameObject offerButton;
    public Sprite buttonEnabled;
    public Sprite buttonDisabled;


    public GameObject textTitle;

    public GameObject panelDiamonds;

    public GameObject panelCoins;
    
    public Slider sliderDiamonds;
    public GameObject textDiamonds;
    public GameObject textCoins;

    /// <summary>
    /// These hold the most recently priced exchange. SlideDiamonds sets them and InitPanel(false)
    /// sets both back to zero.
    /// </summary>
    private int currentTransferDiamonds;
    private int currentTransferCoins;

    public void Init()
    {
        panelDiamonds.SetActive(true);
        panelCoins.SetActive(false);
    }

    public void InitPanel(bool bDiamonds)
    {
        panelDiamonds.SetActive(false);
        panelCoins.SetActive(false);

        if(bDiamonds)
        {
            panelDiamonds.SetActive(true);
            textTitle.GetComponent<TextMeshProUGUI>().SetText("Purchase Diamonds");
        }
        else
        {
            textTitle.GetComponent<TextMeshProUGUI>().SetText("Purchase Coins");

            // The slider's range ends at the number of diamonds the player holds, so no more than
            // that can be chosen.
            sliderDiamonds.maxValue = GamePersistence.current.totalDiamonds;
            sliderDiamonds.value = 0;
            textDiamonds.GetComponent<TextMeshProUGUI>().SetText("0");
            textCoins.GetComponent<TextMeshProUGUI>().SetText("0");

            currentTransferDiamonds = 0;
            currentTransferCoins = 0;

            panelCoins.SetActive(true);
        }
    }

    public void SlideDiamonds(float f)
    {
        // Counts the unlocked levels. This count is the starting multiplier for the price of the
        // first diamond.
        int unlockedCount = 0;
        foreach (Level level in GamePersistence.current.levels)
        {
            if(level.locked == false)
            {
                unlockedCount ++;
            }
        }

        int multiplier = unlockedCount;

        int sliderVal = (int) sliderDiamonds.value;
        int coinCount = 0;
        int step = 0;
        // Each diamond is worth 10000 times the current multiplier, and the multiplier goes up by
        // one after every diamond. With 2 unlocked levels and 3 diamonds, that is 20000 + 30000 +
        // 40000 = 90000 coins. A multiplier of 0 counts as 10000, so with no unlocked levels the
        // total is 10000 + 10000 + 20000.
        for(int i = sliderVal; i > 0; i --)
        {
            int coinVal = 10000 * multiplier;
            if(coinVal == 0)
            {
                coinVal = 10000;
            }

            int divisor = 1;
            step ++;
            if(step >= divisor)
            {
                multiplier ++;
            }

            coinCount += coinVal / divisor;
            
        }
        

        currentTransferDiamonds = (int) sliderDiamonds.value;
        currentTransferCoins = coinCount; 

        textDiamonds.GetComponent<TextMeshProUGUI>().SetText(currentTransferDiamonds.ToString());
        textCoins.GetComponent<TextMeshProUGUI>().SetText(currentTransferCoins.ToString());

    }

    public void DoTransfer()
    {
        // Nothing is sent until at least one diamond has been chosen. The panel is then reset,
        // which reads the diamond total again for the slider range.
        if(currentTransferCoins > 0 && currentTransferDiamonds > 0)
        {
            core.TransferCoins(currentTransferDiamonds, currentTransferCoins);
            InitPanel(false);
        }
    }

    public void PurchaseProduct(string id)
    {
        core.PurchaseProduct(id);
    }

    public void ClickBackToGame()
    {
        core.ClickCloseShop();
    }

    
    public void ClickOffer()
    {
        core.ShowOfferwall();
    }




}
