/// <summary>
/// Callbacks for alert box button clicks.
/// </summary>
public interface IAlertViewListener
{
    /// <summary>
    /// Gets the string passed with a click on the positive or negative alert button.
    /// </summary>
    void onAlertButtonClicked(string s);
    void onAlertNegativeButtonClicked(string s);
}
