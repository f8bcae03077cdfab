using UnityEngine;

public class FackScrollAnime : MonoBehaviour
{
    public enum Direction
    {
        Left2Right,
        Right2Left,
    }

    public void Play(Direction direction, float duration)
    {
    }
}
