/*
 * Shows the messages of the given tutorial steps one at a time. Each Next click moves on, and the
 * view closes after the last message; an empty step list throws on load.
 */
using System.Collections.Generic;

public class MapTutorialMessage : UIView
{
	public UILabel message;

	private List<MapTutorialStep> steps;
	private int current;

	protected override void ViewLoad(object[] parameters)
	{
		steps = (List<MapTutorialStep>)parameters[0];
		message.text = steps[0].message;
	}

	private void NextClicked(UIEvent e)
	{
		current++;
		if (current < steps.Count)
		{
			message.text = steps[current].message;
		}
		else
		{
			Close(0);
		}
	}
}
