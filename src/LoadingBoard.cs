/*
 * A loading-screen board that registers itself with GameApp at Start, then loads the game scene
 * once the app reports it is initialized.
 */
using UnityEngine;


public class LoadingBoard : BaseBoard
{
	public LoadingBoard()
	{
	}

	// MonoBehaviour methods
	void Start()
	{
		m_type = BoardType.LOADING_BOARD;

		SetFadeAlpha(1.0f);

		Globals.gGameApp.Board = this;
	}

	// Virtual methods
	public override void Update()
	{
		if (Globals.gGameApp != null &&
			Globals.gGameApp.Inited == true)
		{
			StartLoadScene("scenes/game");
		}
	}
}
