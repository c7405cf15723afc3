/*
 * Pairs an object name with its Collider2D in one value-type record.
 */
using UnityEngine;

public struct ColliderInfo {
    public string m_objName;
    public Collider2D m_collider;
}
