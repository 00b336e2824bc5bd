/*
 * Event data that pairs a typed result with a read-only ShouldPopOnResult flag; the constructor
 * sets both once.
 */
using System;

namespace SharedUI.Controls.InformationSegments
{
    public class ActionsheetSegmentResultEventArgs<T> : EventArgs
    {
        public ActionsheetSegmentResultEventArgs(T result, bool shouldPopOnResult)
        {
            Result = result;
            ShouldPopOnResult = shouldPopOnResult;
        }

        public T Result { get; }

        public bool ShouldPopOnResult { get; }
    }
}
