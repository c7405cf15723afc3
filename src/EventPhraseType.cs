/*
 * Phrase-type enum whose only value, NONE, is zero.
 */
using UnityEngine;

public enum EventPhraseType {
    NONE = 0
}
