/*
 * Board states: MENU_STATE is zero and GAME_STATE is one.
 */
using UnityEngine;

public enum GameBordState {
    MENU_STATE = 0,
    GAME_STATE
}
