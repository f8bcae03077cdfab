using UnityEngine;

public class ShipObject : MonoBehaviour
{
    public bool initBody(string hull)
    {
        return false;
    }

    public void addPart(string part)
    {
    }
}
