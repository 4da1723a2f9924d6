/*
 * Shows the points shop: the current currency balance, a free-video offer and in-app purchase
 * buttons, each bound to a product id and showing a live price. A purchase puts up a waiting popup
 * and hands the product id to IAPController. A completed rewarded video credits the current reward
 * value, then moves that value on and unregisters its callback.
 */
using UnityEngine;
using UnityEngine.UI;


public class GetPointsUI : BaseUIPanel
{
    
    public MenuUI menuUI;
    public Text adventurePointsText;

    public Text freeVideoBonusPointsText;

    public Text inAppButton1Text;
    public Text inAppButton2Text;
    public Text inAppButton3Text;

    public InAppButton[] buttons;

    void OnEnable()
    {
        UpdateUI();
    }

    /// <summary>
    /// The credited amount and the popup both read the reward value before UpdateRewardVideoValue
    /// changes it, so the player sees what was actually added.
    /// </summary>
    void RewardedVideoComplete()
    {
        Controller.UpdateCurrency(Controller.GetRewardVideoValue());
        menuUI.ShowPopup("Video Complete.\nYou earned " +Controller.GetRewardVideoValue() + ".", menuUI.HidePopup, true);
        Controller.UpdateRewardVideoValue();
        UpdateUI();
        AdManager.UnRegisterRewardVideoCompletion();
    }

    public void UpdateUI()
    {
        adventurePointsText.text = Controller.GetCurrency().ToString("n0");
        freeVideoBonusPointsText.text = "Get " + Controller.GetRewardVideoValue() + " Free Points";


        // Ids are matched to buttons by index: the first button gets PACK_1 and the fourth gets
        // VALUE_PACK.
        string[] productIds = new string[4] { "PACK_1", "PACK_2", "PACK_3", "VALUE_PACK"};

        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].SetInAppId(productIds[i]);
        }

        // These labels are fixed numbers formatted with group separators and are not read from the
        // store.
        inAppButton1Text.text = (80000).ToString("n0");
        inAppButton2Text.text = (200000).ToString("n0");
        inAppButton3Text.text = (500000).ToString("n0");

    }

    public void OnPurchaseInApp1()
    {
        menuUI.ShowPopup("Please Wait...", null, false);
        IAPController.SharedController().PurchaseProduct("PACK_1");
        PlayButtonClickSound();
    }

    public void OnPurchaseInApp2()
    {
        menuUI.ShowPopup("Please Wait...", null, false);
        IAPController.SharedController().PurchaseProduct("PACK_2");
        PlayButtonClickSound();
    }

    public void OnPurchaseInApp3()
    {
        menuUI.ShowPopup("Please Wait...", null, false);
        IAPController.SharedController().PurchaseProduct("PACK_3");
        PlayButtonClickSound();
    }

    public void OnPurchaseInAppSpecial()
    {
        menuUI.ShowPopup("Please Wait...", null, false);
        IAPController.SharedController().PurchaseProduct("VALUE_PACK");
        PlayButtonClickSound();
    }

    public void OnShowRewardedVideoPressed()
    {
        PlayButtonClickSound();
        
        // The confirm callback shows the video and registers the reward callback. On platforms
        // other than Android and iPhone the reward is granted at once. Declining does nothing.
        menuUI.twoButtonPopup.Init("Watch a Video to earn Free points?", () =>
            {
                bool ready = AdManager.ShowRewardedVideo();
                if (ready)
                {
                    AdManager.RegisterRewardVideoCompletion(RewardedVideoComplete);

                    if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
                    {
                        RewardedVideoComplete();
                    }
                }
                else
                {
                    menuUI.ShowPopup("No Video Available\nTry Again Later.", menuUI.HidePopup, true);
                }
            },
            () =>
            {
                
            }
        );
    }
}
