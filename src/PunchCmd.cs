/*
 * Animation callbacks on a fighter that apply hits through its Character's board. An enemy punch
 * damages the player, and a player punch damages the enemy unless it missed. An enemy hit while
 * gameplay is unfinished also stops the marker and shows the end-level buttons before damaging the
 * player.
 */
using UnityEngine;


public class PunchCmd : MonoBehaviour
{
	public PunchCmd()
	{
	}

	// Public methods
	public void MakePunchAction()
	{
		Character character = gameObject.GetComponent<Character>();
		
		if (character.IsEnemy == true)
		{
			character.m_board.Player.GetComponent<Character>().Damage();
		}
		else
		{
			if (character.IsMiss == false)
			{
				character.m_board.Enemy.GetComponent<Character>().Damage();
			}
		}

	}

	public void AddShootFx()
	{
		// it's valid flow, because we could remove board
		Character character = gameObject.GetComponent<Character>();
		GameBoard board = character.m_board;
		if(board != null)
		{
			board.AddShootFX(transform);
		}
	}


	public void HitPlayerAction()
	{
		Character character = gameObject.GetComponent<Character>();
		if (character.IsEnemy == true &&
			character.GamePlayFinished == false)
		{
			character.m_board.OnPunchAction = true;

			character.m_board.StopMarker();

			character.m_board.ShowEndLevelButtons();

			character.m_board.Player.GetComponent<Character>().Damage();
		}
	}
}
