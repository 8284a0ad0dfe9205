namespace CI.WSANative.Dialogs
{
    /// <summary>
    /// Represents a command with a string and an Id for a user to interact with.
    /// </summary>
    public class WSADialogCommand
    {
        /// <summary>
        /// Initializes a new instance of the WSADialogCommand class.
        /// </summary>
        /// <param name="buttonName">String that is the command text.</param>
        public WSADialogCommand(string buttonName)
        {
            // The text is fixed after construction, since the private setter allows no assignment
            // outside this class.
            ButtonName = buttonName;
        }

        /// <summary>
        /// String that is the command text.
        /// </summary>
        public string ButtonName { get; private set; }
    }
}
