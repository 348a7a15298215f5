/*
 * An empty MonoBehaviour that declares no fields or Unity callbacks.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
}
