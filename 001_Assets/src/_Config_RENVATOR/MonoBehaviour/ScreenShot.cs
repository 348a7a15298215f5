/*
 * Empty component that declares no fields or methods, so attaching it adds no behavior.
 */
using UnityEngine;

public class ScreenShot : MonoBehaviour
{
}
