using UnityEngine;

public class StartChart : MonoBehaviour
{
    public void DrawStar(string id, float x, float y, string spriteName, string starName)
    {
    }

    public void DrawStarColor(string id, float r, float g, float b, float a)
    {
    }

    public void SetFlashing(bool enable, string id)
    {
    }

    public void SetStarFlag(string id, bool enable, bool changeColor)
    {
    }

    public void DrawLine(float x1, float y1, float x2, float y2)
    {
    }

    public void DrawAreaLine(float w, float h, float r, float x1, float y1, float x2, float y2, float extra)
    {
    }

    public void SetStarChartSize(int w, int h, int dpi)
    {
    }
}
