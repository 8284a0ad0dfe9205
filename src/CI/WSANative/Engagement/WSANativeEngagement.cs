using System;
using System.Collections.Generic;

namespace CI.WSANative.Engagement
{
    /// <summary>
    /// Provides functions related to user engagement.
    /// </summary>
    public static class WSANativeEngagement
    {
        /// <summary>
        /// Action to open the feedback hub.
        /// </summary>
        public static Action<Dictionary<string, string>> _ShowFeedbackHub;

        /// <summary>
        /// Action to check if feedback hub is supported.
        /// </summary>
        public static Func<bool> _IsFeedbackHubSupported;

        /// <summary>
        /// Indicates whether the Feedback Hub can be used to gather feedback from a user.   
        /// </summary>
        /// <returns>True if the FeedbackHub is supported; False otherwise.</returns>
        public static bool IsFeedbackHubSupported()
        {
            // Returns false in every case, whatever _IsFeedbackHubSupported holds. Callers that
            // gate on this check never reach ShowFeedbackHub, whose body is empty.
            return false;
        }

        /// <summary>
        /// Launches the Feedback Hub. 
        /// </summary>
        /// <param name="feedbackProperties">Custom key-value pairs used by the calling application for reference. These properties and their values are exposed by the Feedback Hub in a read-only fashion.</param>
        public static void ShowFeedbackHub(Dictionary<string, string> feedbackProperties = null)
        {           
        }
    }
}
