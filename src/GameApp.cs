/*
 * The application object of the loading scene, kept over scene changes. Awake sets up the player's
 * profile, the text table, the countdown digit sprites and the analytics, then reports Inited. It
 * holds the active board and the open dialogs (the last one added is the upper one), runs the
 * profile's delayed save each frame, and takes the step that follows a finished rewarded ad.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


public class GameApp : MonoBehaviour
{
	private bool				m_inited = false;
	private BaseBoard			m_board = null;
	private User				m_user = null;
	private GameTextManager		m_gameTextManager = null;
	private Image				m_fade = null;

	private List<Dialog>		m_dialogs = new List<Dialog>();

	// C# Properies
	public bool Inited
	{
		get
		{
			return(m_inited);
		}
	}

	public BaseBoard Board
	{
		set
		{
			m_board = value;
		}
		get
		{
			return(m_board);
		}
	}

	public User User
	{
		get
		{
			return(m_user);
		}
	}

	public Image Fade
	{
		get
		{
			return(m_fade);
		}
	}

	// Public methods
	public string GetGameText(int textId)
	{
		return(m_gameTextManager.GetGameText(textId));
	}

	public void StartFadeToAlpha(float alpha)
	{
		LeanTween.alphaCanvas(m_fade.GetComponent<CanvasGroup>(), alpha, 0.5f);
	}

	public void AddDialog(Dialog dialog)
	{
		m_dialogs.Add(dialog);
	}

	public void RemoveDialog(GameObject dialogObj)
	{
		m_dialogs.RemoveAll(dialog => dialog.gameObject == dialogObj);
	}

	public int GetDialogsCount()
	{
		return(m_dialogs.Count);
	}

	public int GetDialogsCount(List<DialogTypes> skipTypes)
	{
		return(m_dialogs.FindAll(dialog => !skipTypes.Contains(dialog.Type)).Count);
	}

	public bool IsUpperDialog(Dialog dialog)
	{
		return(m_dialogs.Count > 0 && m_dialogs[m_dialogs.Count - 1] == dialog);
	}

	/// <summary>
	/// With the continue dialog up, hides it and continues the level; with the end-level dialog up,
	/// doubles its coins; otherwise the forced ad after "to menu" has run, so the board goes to its
	/// menu and the count to the next forced ad starts again.
	/// </summary>
	public void OnRewardedAdFinished()
	{
		GameBoard board = m_board as GameBoard;
		Dialog continueDialog = m_dialogs.Find(dialog => dialog.Type == DialogTypes.CONTINUE_LEVEL_DIALOG && !dialog.IsOnClose);
		Dialog endLevelDialog = m_dialogs.Find(dialog => dialog.Type == DialogTypes.END_LEVEL_DIALOG && !dialog.IsOnClose);
		if (continueDialog)
		{
			continueDialog.HideDialog(1f, 0.1f);
			board.ContinueLevel();
		}
		else if (endLevelDialog)
		{
			((EndLevelDialog)endLevelDialog).EndWatchAds();
		}
		else
		{
			board.SetMenuState();
			Globals.gPlayCountToForceAds = 10;
		}
	}

	// MonoBehaviour methods
	void Awake()
	{
		Globals.gGameApp = this;
		DontDestroyOnLoad(gameObject);

		m_user = new User();
		m_user.Load();

		m_gameTextManager = new GameTextManager();

		m_fade = transform.Find("fade").gameObject.GetComponent<Image>();

		for (int i = 1; i <= 5; ++i)
		{
			Globals.gTimeDigits.Add(Resources.Load<Sprite>("images/digits/" + i.ToString()));
		}

		DevToDevRealization.Init();

		m_inited = true;
	}

	void Update()
	{
		m_user.Update();
	}
}
