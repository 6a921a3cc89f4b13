/*
 * Marks an environment object with an integer set in the Inspector.
 */
using UnityEngine;

public class EnvironmentNumbering : MonoBehaviour {
public int environmentNumber;

}
