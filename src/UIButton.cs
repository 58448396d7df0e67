/*
 * A button component that declares no members of its own.
 */
using UnityEngine;

public class UIButton : MonoBehaviour
{
}
