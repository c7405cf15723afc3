/*
 * Base of the game's boards. Init finds the three scene layers. A board sets the fade's alpha,
 * loads the next scene once, and opens dialogs from prefabs/dialogs under its interface layer,
 * registering each with GameApp and itself. On a press, the upper dialog checks for a click
 * outside it.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;


public class BaseBoard : MonoBehaviour
{
	protected BoardType			m_type = BoardType.NO_TYPE;

	public GameObject			m_backgroundLayer = null;
	public GameObject			m_characterLayer = null;
	public GameObject			m_interfaceLayer = null;

	public bool					m_sceneLoading = false;

	private List<GameObject>	m_dialogs = new List<GameObject>();

	// C# Properies
	public BoardType Type
	{
		get
		{
			return(m_type);
		}
	}

	// Public methods
	public void Init()
	{
		m_backgroundLayer = GameObject.Find("background_layer");
		m_characterLayer = GameObject.Find("character_layer");
		m_interfaceLayer = GameObject.Find("interface_layer");
	}

	public void SetFadeAlpha(float alpha)
	{
		Globals.gGameApp.Fade.gameObject.GetComponent<CanvasGroup>().alpha = alpha;
	}

	public void StartLoadScene(string sceneName)
	{
		if (m_sceneLoading)
		{
			return;
		}

		m_sceneLoading = true;
		SceneManager.LoadScene(sceneName);
	}

	public GameObject StartDialog(string dialogName, bool needCloseByClickOut, float delay, bool modal, bool needDarkColor)
	{
		GameObject dialogObj = (GameObject)Instantiate(Resources.Load("prefabs/dialogs/" + dialogName));
		dialogObj.transform.SetParent(m_interfaceLayer.transform);
		dialogObj.GetComponent<CanvasGroup>().alpha = 0.0f;

		Dialog dialog = dialogObj.GetComponent<Dialog>();
		dialog.NeedCloseByClickOut = needCloseByClickOut;
		dialog.IsModal = modal;
		dialog.IsNeedDarkColor = needDarkColor;
		dialog.AlphaAndScaleShow = true;

		Globals.gGameApp.AddDialog(dialog);
		m_dialogs.Add(dialogObj);

		dialog.ShowDialog(0.6f, delay);

		return(dialogObj);
	}

	public void RemoveDialogFromBoard(GameObject dialogObj)
	{
		m_dialogs.Remove(dialogObj);
		Destroy(dialogObj);
	}

	public void UpdateReopenDialog()
	{
	}

	public void UpdateOpenDialog()
	{
	}

	// MonoBehaviour methods
	public virtual void Update()
	{
		if (Input.GetMouseButtonDown(0) && m_dialogs.Count > 0)
		{
			m_dialogs[m_dialogs.Count - 1].GetComponent<Dialog>().CheckClickOutOfDialog();
		}
	}
}
