using UnityEngine;

/// <summary>
/// A looping sprite animation (the draw blink on the result screen); only its object is switched.
/// </summary>
public class MySpriteAnimation : MonoBehaviour
{
}
