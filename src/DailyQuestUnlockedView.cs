/*
 * A view whose only handler closes it when dismissed.
 */
using UnityEngine;

public class DailyQuestUnlockedView : UIView
{
	private void Dismiss(UIEvent e)
	{
		Close(0);
	}
}
