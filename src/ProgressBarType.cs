/*
 * Progress bar directions numbered from zero: HORIZONTAL, VERTICAL, HORIZONTAL_REVERS.
 */
using UnityEngine;

public enum ProgressBarType {
    HORIZONTAL = 0,
    VERTICAL,
    HORIZONTAL_REVERS
}
