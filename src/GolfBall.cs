/*
 * Marker component; a collider counts as the ball only beside one.
 */
using UnityEngine;

public class GolfBall : MonoBehaviour
{
}
