using UnityEngine;

/// <summary>
/// Marks the player; the triggers look it up in the colliders that enter them.
/// </summary>
public class ActorController : MonoBehaviour
{
}
