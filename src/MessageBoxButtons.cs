/// <summary>
/// The buttons a message box shows: one OK button, or Yes and No.
/// </summary>
public enum MessageBoxButtons
{
    OK,
    YesNo
}
