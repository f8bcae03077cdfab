using UnityEngine;

/// <summary>
/// Slides its object in from the left or from the right to where it stands.
/// </summary>
public class FackScrollAnime : MonoBehaviour
{
    public enum Direction
    {
        Left2Right,
        Right2Left,
    }

    public float Distance = 1000f;

    public void Play(Direction direction, float duration)
    {
        // A slide still running ends where that one would have.
        TweenPosition tp = GetComponent<TweenPosition>();
        Vector3 home = tp != null && tp.enabled ? tp.to : transform.localPosition;
        float from = direction == Direction.Left2Right ? home.x - Distance : home.x + Distance;
        transform.localPosition = new Vector3(from, home.y, home.z);
        TweenPosition.Begin(gameObject, duration, home);
    }
}
