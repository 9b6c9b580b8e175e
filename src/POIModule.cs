using UnityEngine;

/// <summary>
/// The map's layer of points of interest.
/// </summary>
public class POIModule : MonoBehaviour
{
}
