using UnityEngine;

/// <summary>
/// The map's layer of tracks.
/// </summary>
public class TrackModule : MonoBehaviour
{
}
