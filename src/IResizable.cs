/*
 * Contract for items whose size changes through a coroutine.
 */
using System.Collections;
using UnityEngine;

public interface IResizable
{
	IEnumerator Resize(Vector2 targetSize, float animDuration);
}
