/*
 * Runs a five-step countdown that offers to continue the round after a rewarded ad. Init must run
 * first, because it finds the timer image and both buttons. A countdown is requested through
 * NeedStartTimer, and the next Update starts it. The countdown then steps through digit sprites,
 * each growing in and then held. Running out, or pressing the no-ads button, asks the GameBoard to
 * open the end-level dialog and hides this one. The continue button stops the countdown and starts
 * an ad, but only when a rewarded ad can be shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class ContinueLevelDialog : Dialog {
    //
    private Image m_timerLabel;
    private Button m_continueButton;
    private Button m_noAdsButton;

    private bool m_needStartTimer = false;
    /// <summary>
    /// Any assignment sets the request flag; Update clears it and starts the countdown one frame
    /// later.
    /// </summary>
    public bool NeedStartTimer {
        set {
            m_needStartTimer = true;
        }
    }

    /// <summary>
    /// The countdown shows Globals.gTimeDigits at indexes 4, 3, 2, 1 and 0. Each digit takes 0.5 s
    /// to grow and is held for 0.5 s, so the end-level dialog opens about five seconds after the
    /// start.
    /// </summary>
    private const int c_StartDigitIndex = 4;
    private int m_currentTimeDigitIdx = c_StartDigitIndex;

    /// <summary>
    /// Holds whichever tween is running, first the scale and then the delayed call, so one cancel
    /// stops the countdown at either stage.
    /// </summary>
    private LTDescr m_timerTween = null;
    private LTDescr m_timerDelayTween = null;

    // Use this for initialization
    void Awake () {
        m_dialogType = DialogTypes.CONTINUE_LEVEL_DIALOG;
    }

    //
    public void Init () {
        //
        m_timerLabel = transform.Find("timer").gameObject.GetComponent<Image>();
        // The timer stays invisible at zero scale until the first digit is shown.
        m_timerLabel.transform.localScale = new Vector3(0f, 0f, 0f);

        //
        InitButtons();
    }

    private void InitButtons() {
        //
        Color disableTextColor = new Color(224f / 255f, 224f / 255f, 224f / 255f);
        Color activeTextColor = Color.white;

        //
        m_continueButton = transform.Find("button_continue").gameObject.GetComponent<Button>();
        m_continueButton.onClick.AddListener(ButtonPress);
        CommonFunctions.SetDisableButtonColor(m_continueButton);
        CommonFunctions.SetButtonTextLabel(m_continueButton.gameObject, 4, disableTextColor, activeTextColor, 40, false);


        //
        m_noAdsButton = transform.Find("button_no_ads").gameObject.GetComponent<Button>();
        m_noAdsButton.onClick.AddListener(ButtonPress);
        CommonFunctions.SetDisableButtonColor(m_noAdsButton);
        CommonFunctions.SetButtonTextLabel(m_noAdsButton.gameObject, 5, disableTextColor, activeTextColor, 24, false);
    }

    //
    private void ButtonPress() {
        //
        GameObject buttonGr = EventSystem.current.currentSelectedGameObject;

        //
        if (buttonGr == m_noAdsButton.gameObject) {
            //
            if (m_timerTween != null) {
                LeanTween.cancel(m_timerTween.uniqueId);
            }
            m_timerTween = null;
            //
            StartEndLevelDialog();
        }
        else if (buttonGr == m_continueButton.gameObject) {
            //
            if (!CommonFunctions.IsRewardedAdCanBeShown()) {
                // With no ad available, the press is ignored and the countdown keeps running.
                return;
            }

            //
            if (m_timerTween != null) {
                LeanTween.cancel(m_timerTween.uniqueId);
            }
            m_timerTween = null;

            //
            CommonFunctions.StartShowAd();
        }
    }

    //
    private void StartEndLevelDialog() {
        //
        GameBoard board = Globals.gGameApp.Board as GameBoard;
        // The end-level dialog can only be opened through a GameBoard; any other board type hits
        // the assert.
        if (board) {
            board.StartEndLevelDialog();
        }
        else {
            CommonFunctions.myassert(false, string.Empty);
        }

        //
        HideDialog(1f, 0.1f);
    }

    //
    public override void Update() {
        base.Update();
        //
        if (m_needStartTimer) {
            m_needStartTimer = false;
            //
            ShowCurrentTime();
        }
    }

    //
    private void ShowCurrentTime() {
        //
        m_timerLabel.sprite = Globals.gTimeDigits[m_currentTimeDigitIdx];
        // Each digit starts from zero scale, so every step grows in from nothing.
        m_timerLabel.transform.localScale = Vector3.zero;

        Vector3 newScale = new Vector3(1f, 1f, 1f);
        m_timerTween = LeanTween.scale(m_timerLabel.gameObject, newScale, 0.5f).setOnComplete(() => {
            // Replacing the finished scale tween with the delayed call keeps m_timerTween pointing
            // at the live step, for the buttons to cancel.
            m_timerTween = LeanTween.delayedCall(0.5f, () => {
                //
                m_currentTimeDigitIdx--;
                //
                if (m_currentTimeDigitIdx < 0) {
                    //
                    StartEndLevelDialog();
                }
                else {
                    //
                    ShowCurrentTime();
                }
            });
        });
    }
}
