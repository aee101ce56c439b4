using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// In-app web page panel (help, terms, deep links). Nothing renders a page here, so the panel
/// shows the page's title and URL in its Text; it opens and closes by activating its object.
/// </summary>
public class WebViewManager : MonoBehaviour
{
	public Text pageText;

	string url = string.Empty;
	string title = string.Empty;

	public string Url
	{
		get { return url; }
		set { url = value ?? string.Empty; refresh (); }
	}

	public void setTitle (string title_)
	{
		title = title_ ?? string.Empty;
		refresh ();
	}

	/// <summary>
	/// The page is shown at once, so the loading overlay a caller may have raised is taken down.
	/// </summary>
	public void openView ()
	{
		gameObject.SetActive (true);
		refresh ();
		if (MainApplication.mApp != null) {
			MainApplication.mApp.hideWaitingForServerUI ();
		}
	}

	public void closeView ()
	{
		gameObject.SetActive (false);
	}

	void refresh ()
	{
		pageText.text = string.IsNullOrEmpty (title) ? url : title + "\n" + url;
	}
}
