/*
 * Board states: MENU_STATE is zero and GAME_STATE is one.
 */
using UnityEngine;

public enum GameBoardState {
    MENU_STATE = 0,
    GAME_STATE
}
