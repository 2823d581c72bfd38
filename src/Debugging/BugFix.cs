using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Geometry.Debugging
{
    /// <summary>
    /// Helpers to report unexpected states and fail on them.
    /// </summary>
    public class BugFix
    {
        /// <summary>
        /// Reports the once.
        /// </summary>
        /// <param name="_ReportedID">The reported identifier.</param>
        /// <param name="_message">The message.</param>
        public static void ReportOnce(string _ReportedID, string _message)
        {
            // Each ID is logged at most once per run; later calls with the same ID are dropped,
            // whatever their message.
            if (m_ReportedIDs.Contains(_ReportedID))
            {
                return;
            }
            // The message is wrapped in an exception so it is logged with an exception type and
            // stack trace, but nothing is thrown to the caller.
            Debug.LogException(new InvalidOperationException(_ReportedID + " : " + _message));
            m_ReportedIDs.Add(_ReportedID);
        }
        /// <summary>
        /// Fails if.
        /// </summary>
        /// <param name="_condition">if set to <c>true</c> [condition].</param>
        /// <param name="_message">The message.</param>
        /// <exception cref="InvalidOperationException"></exception>
        public static void FailIf(bool _condition, string _message)
        {
            if (_condition)
            {
                throw new InvalidOperationException(_message);
            }
        }
        /// <summary>
        /// Fails if null.
        /// </summary>
        /// <param name="_obj">The object.</param>
        /// <param name="_message">The message.</param>
        public static void FailIfNull(object _obj, string _message)
        {
            FailIf(_obj == null, _message);
        }

        /// <summary>
        /// Static and never cleared, so it grows by one entry per distinct ID; List.Contains is a
        /// linear scan.
        /// </summary>
        private static List<string> m_ReportedIDs = new List<string>();
    }
}
