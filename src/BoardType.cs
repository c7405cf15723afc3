/*
 * Board kinds, numbered from zero: loading, base and game; NO_TYPE (-1) for a board not yet typed.
 */
using UnityEngine;

public enum BoardType {
    NO_TYPE = -1,
	LOADING_BOARD = 0,
    BASE_BOARD,
    GAME_BOARD
}
