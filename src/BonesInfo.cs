/*
 * Holds a position and angles as two Vector3 values; copies are independent.
 */
using UnityEngine;

public struct BonesInfo {
    public Vector3 m_pos;
    public Vector3 m_angles;
}
