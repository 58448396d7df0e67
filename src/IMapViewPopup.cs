/*
 * MapView asks each popup ShouldShowPopup, then runs TryShowPopupMessage to its end before asking
 * the next.
 */
using System.Collections;

public interface IMapViewPopup
{
	bool BlocksFlow { get; }
	bool ShowedPopUp { get; set; }
	bool ShouldShowPopup(MapView criteria);
	IEnumerator TryShowPopupMessage();
}
