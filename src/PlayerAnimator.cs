using UnityEngine;

/// <summary>
/// Marks the character model that the player plays; it has no behaviour of its own.
/// </summary>
public class PlayerAnimator : MonoBehaviour
{
}
