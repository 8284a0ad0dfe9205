using System;
using System.Collections.Generic;

namespace CI.WSANative.Dialogs
{
    /// <summary>
    /// Provides an interface for hosting a message dialog, and event handlers for actions carried out on the dialog.
    /// </summary>
    public static class WSANativeDialog
    {
        /// <summary>
        /// Shows a basic message dialog.
        /// </summary>
        /// <param name="title">A title for the message dialog. Can be null.</param>
        /// <param name="message">The message for the message dialog.</param>
        public static void ShowDialog(string title, string message)
        {            
        }

        /// <summary>
        /// Shows a message dialog with options.
        /// </summary>
        /// <param name="title">A title for the message dialog. Can be null.</param>
        /// <param name="message">The message for the message dialog.</param>
        /// <param name="response">Callback to receive WSADialogResult when the dialog is dismissed.</param>
        public static void ShowDialogWithOptions(string title, string message, Action<WSADialogResult> response)
        {
        }

        /// <summary>
        /// Shows a message dialog with options.
        /// </summary>
        /// <param name="title">A title for the message dialog. Can be null.</param>
        /// <param name="message">The message for the message dialog.</param>
        /// <param name="commands">The list of commands to appear on the message dialog as buttons.</param>
        /// <param name="defaultCommandIndex">The index of the default command - the command selected when a user presses the ESC key.</param>
        /// <param name="cancelCommandIndex">The index of the cancel command - the command associated with a cancel operation.</param>
        /// <param name="response">Callback to receive WSADialogResult when the dialog is dismissed.</param>
        public static void ShowDialogWithOptions(string title, string message, List<WSADialogCommand> commands, int defaultCommandIndex, int cancelCommandIndex, Action<WSADialogResult> response)
        {
        }
    }
}
