/*
 * Carries the GameObject that sent a UI event to its handler.
 */
using UnityEngine;

public class UIEvent
{
	public GameObject sender;
}
