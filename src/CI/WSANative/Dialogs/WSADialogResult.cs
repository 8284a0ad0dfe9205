namespace CI.WSANative.Dialogs
{
    /// <summary>
    /// Represents the data that results from the Completed event of a WSANativeDialog operation.
    /// </summary>
    public class WSADialogResult
    {
        /// <summary>
        /// Initializes a new instance of the WSADialogResult class.
        /// </summary>
        /// <param name="buttonPressed">The id of the command selected by the user.</param>
        public WSADialogResult(string buttonPressed)
        {
            // Holds the value given at construction. Callers can read it, but only this class can
            // change it.
            this.ButtonPressed = buttonPressed;
        }

        /// <summary>
        /// The id of the command selected by the user.
        /// </summary>
        public string ButtonPressed { get; private set; }
    }
}
