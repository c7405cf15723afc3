/*
 * Stand-in for the outside SimpleCCD inverse-kinematics component on the hero's limbs: a plain
 * behaviour with nothing of its own. The game only switches it off when the hero dies.
 */
using UnityEngine;

public class SimpleCCD : MonoBehaviour
{
}
