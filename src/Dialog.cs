/*
 * Gives pop-up dialogs their shared behaviour. Show fades a CanvasGroup in with LeanTween,
 * optionally growing its scale as well. Hide fades it out, and when the fade ends the dialog is
 * unregistered from the app and the board. Each frame, Update checks whether another dialog covers
 * this one. A covered dialog blocks its input and lowers an internal darkness value; an uncovered
 * one unblocks and raises it. CheckClickOutOfDialog closes the dialog when a click lands outside
 * its screen rectangle. Subclasses set m_dialogType in Awake, and every dialog object needs a
 * CanvasGroup and a RectTransform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public enum DialogTypes {
    /// <summary>
    /// Set to -1 so that the real dialog types number from 0.
    /// </summary>
    NO_DIALOG = -1,
    END_LEVEL_DIALOG,
    CONTINUE_LEVEL_DIALOG
}

//
public class TextColorList {
    public Color m_textColor = new Color();
    public Color m_gradientFirstColor = new Color();
    public Color m_gradientSecondColor = new Color();
    public Color m_bevelHighlightColor = new Color();
    public Color m_bevelShadowColor = new Color();
}

//
public class Dialog : MonoBehaviour {
    //протектед потому что на сколько я понимаю переопределить в наследнике конструктор нельзя, а установить в нуже в инициализации объекта
    protected DialogTypes m_dialogType;
    public DialogTypes Type {
        get {
            return m_dialogType;
        }
    }
    
    //
    protected bool m_onClose = false;
    public bool IsOnClose {
        get {
            return m_onClose;
        }
    }

    /// <summary>
    /// When not null, this list is passed to GetDialogsCount when deciding whether this dialog
    /// counts as the only one open.
    /// </summary>
    protected List<DialogTypes> m_skipTypesToApplyDarkColor = null;
    
    protected bool m_modal = true;
    public bool IsModal {
        get {
            return m_modal;
        }
        set {
            m_modal = value;
        }
    }

    //Дефолтное значение - темные окрашивается прозрачностью цвета
    protected bool m_needDarkAlpha = true;
    public bool IsNeedDarkColor {
        get {
            return m_needDarkAlpha;
        }
        set {
            m_needDarkAlpha = value;
        }
    }
    protected float m_maxDarkColor = 0.7f;
    /// <summary>
    /// Changes by Time.deltaTime each frame, between 0.5 and 1. Going from 1 to 0.5 therefore takes
    /// about half a second, whatever the frame rate.
    /// </summary>
    private float m_darkColor = 1f;
    /// <summary>
    /// The last darkness value recorded. A difference from m_darkColor triggers the one-time text
    /// colour setup.
    /// </summary>
    private float m_appliedDarkColor = 1f;
    public float MaxDarkColor {
        get {
            return m_maxDarkColor;
        }
        set {
            m_maxDarkColor = value;
        }
    }

    //Дефолтное значение - возможность закрыть кликом мыши
    protected bool m_needCloseByClickOut = true;
    public bool NeedCloseByClickOut {
        get {
            return m_needCloseByClickOut;
        }
        set {
            m_needCloseByClickOut = value;
        }
    }

    Dictionary<GameObject, TextColorList> m_textElementInitialColors = null;

    /// <summary>
    /// Lets BlockClick run once per change of covered state rather than every frame.
    /// </summary>
    bool m_dialogInteractableDisabledOnDarkColor = false;

    private bool m_alphaAndScaleShow = false;
    public bool AlphaAndScaleShow {
        set {
            m_alphaAndScaleShow = value;
            //
            if (m_alphaAndScaleShow) {
                // Collapsing to zero at once keeps the dialog from flashing at full size before
                // ShowDialog grows it. This flag also makes HideDialog shrink the dialog.
                transform.localScale = new Vector3(0f, 0f, 0f);
            }            
        }
    }


    protected GameObject m_labelHeader = null;
    protected float m_showDelay = 0f;

    /// <summary>
    /// Looks up label_header under obj, or under this dialog when obj is null, and sets its text to
    /// the upper-cased game text. A missing label asserts and returns, leaving m_labelHeader
    /// unchanged. fontSize is not read.
    /// </summary>
    public void InitHeaderText(int textId, int fontSize = 26, GameObject obj = null) {
        //
        Transform textTransform = null;
        if (obj) {
            textTransform = obj.transform.Find("label_header");
        }
        else {
            textTransform = transform.Find("label_header");
        }
        
        if (!textTransform) {
            CommonFunctions.myassert(false, "нет текстового поля label_header");
            return;
        }
        m_labelHeader = textTransform.gameObject;
        
        //
        if (!m_labelHeader) {
            return;
        }

        //
        Text headerText = m_labelHeader.GetComponent<Text>();
        headerText.text = Globals.gGameApp.GetGameText(textId).ToUpper();
    }

    //
    public void ShowDialog(float time, float delay = 0.1f, bool needFullShow = true) {
        m_showDelay = delay;
        // The passed time is replaced, so every show lasts 0.6 s plus the delay.
        time = 0.6f;

        //
        CanvasGroup dialogCanvasGroup = gameObject.GetComponent<CanvasGroup>();
        //
        if (!dialogCanvasGroup) {
            CommonFunctions.myassert(false, "CanvasGroup not found!");
        }
        
        //
        if (!needFullShow) {
            //
            transform.localScale = new Vector3(1f, 1f, 1f);
            transform.localScale *= Globals.gLowResScale;
            //
            dialogCanvasGroup.alpha = 1f;
            //
            return;
        }

        //
        if (m_alphaAndScaleShow) {
            gameObject.transform.localScale = new Vector3(0f, 0f, 0f);
            // easeOutBack overshoots slightly past the full size before settling; scale and alpha
            // start together after the delay.
            LeanTween.scale(gameObject, new Vector3(1f, 1f, 1f) * Globals.gLowResScale, time).setEase(LeanTweenType.easeOutBack).setDelay(delay);
            LeanTween.alphaCanvas(dialogCanvasGroup, 1f, time).setDelay(delay);
        }
        else {
            transform.localScale = new Vector3(1f, 1f, 1f);
            transform.localScale *= Globals.gLowResScale;
            LeanTween.alphaCanvas(dialogCanvasGroup, 1f, time).setDelay(delay);
        }

        //
        LeanTween.delayedCall(delay, () => {
            CommonFunctions.SetDefaultCursor();
        });
    }

    //
    public virtual void HideDialog(float time, float delay = 0.1f) {
        // Set first, so CheckClickOutOfDialog ignores clicks during the fade-out.
        m_onClose = true;
        time = 0.6f;
        //
        CanvasGroup dialogCanvasGroup = gameObject.GetComponent<CanvasGroup>();
        //
        if (!dialogCanvasGroup) {
            CommonFunctions.myassert(false, "CanvasGroup not found!");
        }

        //
        CommonFunctions.SetDefaultCursor();

        //
        dialogCanvasGroup.blocksRaycasts = false;
        dialogCanvasGroup.interactable = false;

        //
        if (m_alphaAndScaleShow) {
            // Only the alpha tween is delayed and carries RemoveDialog, so removal happens 0.6 s
            // after the delay, once the scale tween has already finished.
            LeanTween.scale(gameObject, new Vector3(0f, 0f, 0f), time).setEase(LeanTweenType.easeInBack);
            LeanTween.alphaCanvas(dialogCanvasGroup, 0f, time).setOnComplete(RemoveDialog).setDelay(delay);
        }
        else {
            LeanTween.alphaCanvas(dialogCanvasGroup, 0f, time).setOnComplete(RemoveDialog).setDelay(delay);
        }
    }

    //
    private void RemoveDialog() {
        // Unregisters the dialog from the app and the board before the reopen/open updates, so
        // those updates run with this dialog already gone.
        Globals.gGameApp.RemoveDialog(gameObject);
        Globals.gGameApp.Board.RemoveDialogFromBoard(gameObject);

        //
        Globals.gGameApp.Board.UpdateReopenDialog();
        Globals.gGameApp.Board.UpdateOpenDialog();
    }

    //
    private bool IsDialogShouldBeDarken() {
        //
        if (m_skipTypesToApplyDarkColor == null) {
            //
            if (Globals.gGameApp.GetDialogsCount() == 1) {
                // When exactly one dialog is counted, this one is taken as alone and stays bright.
                return false;
            }
        }
        else {
            //
            if (Globals.gGameApp.GetDialogsCount(m_skipTypesToApplyDarkColor) == 1) {
                //
                return false;
            }
        }

        //
        bool isUpper = Globals.gGameApp.IsUpperDialog(this);
        // The upper dialog is never darkened; any other dialog counts as covered.
        if (isUpper) {
            return false;
        }
        //
        return true;
    }

    /// <summary>
    /// Steps the darkness toward 0.5 while covered and toward 1 otherwise. Covering and uncovering
    /// also toggle input once each. At 60 fps, a step is about 0.0167, so 1 reaches 0.5 in about 30
    /// frames.
    /// </summary>
    private void UpdateDarkColor() {
        //
        if (IsDialogShouldBeDarken()) {
            if (!m_dialogInteractableDisabledOnDarkColor) {
                m_dialogInteractableDisabledOnDarkColor = true;
                BlockClick(true);
            }
            
            //
            m_darkColor -= Time.deltaTime;
            m_darkColor = CommonFunctions.ClampDown(m_darkColor, 0.5f);
        }
        else {
            if (m_dialogInteractableDisabledOnDarkColor) {
                m_dialogInteractableDisabledOnDarkColor = false;
                BlockClick(false);
            }
            //
            m_darkColor += Time.deltaTime;
            m_darkColor = CommonFunctions.ClampUp(m_darkColor, 1f);
        }

        //
        if (m_darkColor != m_appliedDarkColor) {
            //
            if (m_textElementInitialColors == null) {
                InitAllTextColors();
            }
            //
            m_appliedDarkColor = m_darkColor;
        }
    }

    private void InitAllTextColors() {
    }

    /// <summary>
    /// Toggling both flags means a covered dialog neither reacts to input nor catches the raycasts.
    /// </summary>
    protected void BlockClick(bool needBlock) {
        CanvasGroup dialogCanvasGroup = gameObject.GetComponent<CanvasGroup>();  
        //
        if (dialogCanvasGroup) {
            dialogCanvasGroup.interactable = !needBlock;
            dialogCanvasGroup.blocksRaycasts = !needBlock;
        }
        else {
            CommonFunctions.myassert(false, string.Empty);
        }
    }

    public virtual void Update () {
        //
        UpdateDarkColor();
	}

    /// <summary>
    /// Does nothing while the dialog is closing, before it is fully shown, when click-out closing
    /// is off, or while a scene loads.
    /// </summary>
    public void CheckClickOutOfDialog() {
        //
        if (m_onClose) {
            return;
        }

        if (!IfDialogWasFullShown()) {
            return;
        }

        //
        if (!m_needCloseByClickOut) {
            return;
        }

        //
        bool sceneLoading = Globals.gGameApp.Board.m_sceneLoading;
        //
        if (sceneLoading) {
            return;
        }

        //
        Vector3 mousePos = Input.mousePosition;
        //
        Vector3 dialogPos = Camera.main.WorldToScreenPoint(transform.position);
        // The rectangle is centred on the dialog's screen position. For example, a dialog at (540,
        // 960) sized 600x400 at scale 1 stays open for x in 240–840 and y in 760–1160. The bounds
        // are strict, so a click exactly on an edge hides the dialog.
        Vector3 dialogSize = gameObject.GetComponent<RectTransform>().sizeDelta;

        //
        dialogSize *= Globals.gLowResScale;
        
        //
        bool needHideDialog = true;
        //
        if (mousePos.x > dialogPos.x - dialogSize.x / 2 && mousePos.x < dialogPos.x + dialogSize.x / 2 && mousePos.y > dialogPos.y - dialogSize.y / 2 && mousePos.y < dialogPos.y + dialogSize.y / 2) {
            needHideDialog = false;
        }

        //
        if (needHideDialog) {
            HideDialog(1f, 0.1f);
        }
    }

    /// <summary>
    /// True only when scale x and y are exactly Globals.gLowResScale and the CanvasGroup alpha is
    /// exactly 1, which is the state the show tweens end in.
    /// </summary>
    protected bool IfDialogWasFullShown() {
        //
        Vector3 scale = gameObject.GetComponent<RectTransform>().localScale;
        if (scale.x != Globals.gLowResScale || scale.y != Globals.gLowResScale) {
            return false;
        }

        //
        CanvasGroup dialogCanvasGroup = gameObject.GetComponent<CanvasGroup>();
        //
        if (dialogCanvasGroup.alpha != 1f) {
            return false;
        }

        return true;
    }
}
