using UnityEngine;

/// <summary>
/// Lets a ship be dragged; SetShipDragEnable switches it on and off.
/// </summary>
public class ShipDragDropItem : MonoBehaviour
{
}
