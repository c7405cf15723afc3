/*
 * Shows the end of a round. Init saves the result as a best result, fills the header, score and
 * coin labels, and wires both buttons. When no rewarded ad is available or no coins were earned,
 * the ad button is hidden and the menu button moves to the centre. The menu button either hides
 * the dialog and starts an ad, or switches the board to its menu state and hides. EndWatchAds,
 * called once an ad is done, animates the doubled coin count, adds the earned coins to the user's
 * total and retires the ad button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class EndLevelDialog : Dialog {
    //
    private Button m_twiceCoinsButton;
    private Button m_toMenuButton;

    private int m_coinsCount;

    // Use this for initialization
    void Awake () {
        m_dialogType = DialogTypes.END_LEVEL_DIALOG;
    }
	
    /// <summary>
    /// Must run before any press, because it finds the buttons that ButtonPress compares against.
    /// </summary>
    public void Init (int currentResult, int coinsCount) {
        //
        Globals.gGameApp.User.SaveBestResult(currentResult);
        m_coinsCount = coinsCount;

        //
        Color textColor = new Color(31f / 255f, 31f / 255f, 31f / 255f);
        //
        Text resultText = transform.Find("header_label").gameObject.GetComponent<Text>();
        resultText.text = Globals.gGameApp.GetGameText(3);
        resultText.color = textColor;
        
        Text resultValueText = transform.Find("result_label").gameObject.GetComponent<Text>();
        resultValueText.text = currentResult.ToString();

        Text coinsText = transform.Find("coins_label").gameObject.GetComponent<Text>();
        coinsText.text = coinsCount.ToString();

        InitButtons();
    }
    
    //
    private void InitButtons() {
        //
        m_twiceCoinsButton = transform.Find("watch_ads_button").gameObject.GetComponent<Button>();
        m_twiceCoinsButton.onClick.AddListener(ButtonPress);
        CommonFunctions.SetDisableButtonColor(m_twiceCoinsButton);

        //
        m_toMenuButton = transform.Find("to_menu_button").gameObject.GetComponent<Button>();
        m_toMenuButton.onClick.AddListener(ButtonPress);
        CommonFunctions.SetDisableButtonColor(m_toMenuButton);

        //
        // кнопка не показывается, если реклама недоступна или монет нет
        // 
        if (!CommonFunctions.IsRewardedAdCanBeShown() || m_coinsCount == 0) {
            //
            m_twiceCoinsButton.gameObject.SetActive(false);
            //
            Vector3 toMenuButtonPos = m_toMenuButton.transform.localPosition;
            // Only x is zeroed, so the button keeps its height and is centred horizontally.
            toMenuButtonPos.x = 0f; 
            m_toMenuButton.transform.localPosition = toMenuButtonPos;
        }
    }

    //
    private void ButtonPress() {
        //
        GameObject buttonGr = EventSystem.current.currentSelectedGameObject;
            
        //
        if (buttonGr == m_toMenuButton.gameObject) {
            //
            if (Globals.gPlayCountToForceAds == 0 && CommonFunctions.IsRewardedAdCanBeShown()) {
                //
                HideDialog(1f, 0.1f);
                CommonFunctions.StartShowAd();
                //
                return;
            }

            //
            GameBoard board = Globals.gGameApp.Board as GameBoard;
            if (board) {
                board.SetMenuState();                
            }
            else {
                CommonFunctions.myassert(false, string.Empty);
            }

            //
            HideDialog(1f, 0.1f);
        }
        else if (buttonGr == m_twiceCoinsButton.gameObject) {
            //
            if (!CommonFunctions.IsRewardedAdCanBeShown()) {
                // With no ad available, the press is ignored and the dialog stays as it is.
                return;
            }

            //
            CommonFunctions.StartShowAd();
        }
    }

    //
    public void EndWatchAds() {
        //
        int newCoinsCount = m_coinsCount * 2;

        //
        m_twiceCoinsButton.gameObject.SetActive(false);
        Vector3 toMenuButtonPos = m_toMenuButton.transform.localPosition;
        toMenuButtonPos.x = 0f; 
        m_toMenuButton.transform.localPosition = toMenuButtonPos;

        //
        Text coinsCountText = transform.Find("coins_label").gameObject.GetComponent<Text>();

        //
        CommonFunctions.ChangeDigitsTextVal(coinsCountText.gameObject, newCoinsCount, 0.5f, 0.2f);
            
        //
        Globals.gGameApp.User.Coins += m_coinsCount;

        GameBoard board = Globals.gGameApp.Board as GameBoard;
        if (board) {
            // The board's coin label animates to the new user total.
            CommonFunctions.ChangeDigitsTextVal(board.m_coinsCountLabel.gameObject, Globals.gGameApp.User.Coins, 0.5f, 0.2f);
        }        
    }

    //
    public override void Update () {
        //
        base.Update();
    }
}
