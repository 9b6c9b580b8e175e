using UnityEngine;

/// <summary>
/// The map's you-are-here marker, placed by Map2DViewer at the table's position.
/// </summary>
public class YouAreHerePOI : MonoBehaviour
{
}
