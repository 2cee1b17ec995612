using UnityEngine;

/// <summary>
/// Board effect slot; the board only holds a reference to it.
/// </summary>
public class WoodBurner : MonoBehaviour
{
}
