/// <summary>
/// The back key: each screen sets what it does, and the one set before stays at hand to go back to.
/// </summary>
public static class SoftKeys
{
    private static System.Action _backButtonCallback;

    public static System.Action PreviousBackButtonCallback { get; private set; }

    public static System.Action BackButtonCallback
    {
        get { return _backButtonCallback; }
        set
        {
            PreviousBackButtonCallback = _backButtonCallback;
            _backButtonCallback = value;
        }
    }

    /// <summary>
    /// The back key was pressed (the on-screen back button calls this).
    /// </summary>
    public static void BackKeyPressed()
    {
        if (_backButtonCallback != null)
        {
            _backButtonCallback();
        }
    }
}
