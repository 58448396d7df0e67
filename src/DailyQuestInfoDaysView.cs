/*
 * Tells the player how many daily quest days were missed, with singular wording for counts of one
 * or less, and closes on dismiss.
 */
using UnityEngine;

public class DailyQuestInfoDaysView : UIView
{
	public UILabel daysNumber;

	public UILabel daysText;

	protected override void ViewLoad(object[] parameters)
	{
		daysNumber.text = Director.DailyQuestManager.GetNewNumberOfUnavailableQuests().ToString();
		if (Director.DailyQuestManager.GetNewNumberOfUnavailableQuests() <= 1)
		{
			daysText.text = string.Format(L.Get("You have missed {0} day!"), daysNumber.text);
		}
		else
		{
			daysText.text = string.Format(L.Get("You have missed {0} days!"), daysNumber.text);
		}
	}

	private void DismissClicked(UIEvent e)
	{
		Close(0);
	}
}
