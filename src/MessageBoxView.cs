/*
 * Fills a title, a text and up to two button labels from its parameters, then closes with the
 * index of the clicked button. The first button defaults to a localized Ok, and the second button
 * is shown only when its text is given.
 */
using UnityEngine;

public class MessageBoxView : UIView
{
	public UILabel title;
	public UILabel text;
	public UILabel button0Label;
	public UILabel button1Label;
	public GameObject button1;

	protected override void ViewLoad(object[] parameters)
	{
		string button0Text = parameters.Length > 2 ? (string)parameters[2] : null;
		string button1Text = parameters.Length > 3 ? (string)parameters[3] : null;
		title.text = (string)parameters[0];
		text.text = (string)parameters[1];
		button0Label.text = button0Text ?? L.Get("Ok");
		button1Label.text = button1Text ?? "";
		button1.SetActive(button1Text != null);
	}

	private void Button0Clicked(UIEvent e)
	{
		Close(0);
	}

	private void Button1Clicked(UIEvent e)
	{
		Close(1);
	}
}
