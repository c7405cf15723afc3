/*
 * Board kinds, numbered from zero: loading, base and game.
 */
using UnityEngine;

public enum BoardType {
	LOADING_BOARD = 0,
    BASE_BOARD,
    GAME_BOARD
}
