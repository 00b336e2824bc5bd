using System;
using System.Threading.Tasks;

namespace SharedUI.Controls.InformationSegments
{
    /// <summary>
    /// Action sheet choice that produces a value: a tap awaits the result function and raises
    /// OnResult with it. ShouldPopOnResult follows ShouldPopActionsheet.
    /// </summary>
    public class ActionsheetWithResultSegment<T> : ActionsheetSegment
    {
        private readonly Func<Task<T>> result;

        public event EventHandler<ActionsheetSegmentResultEventArgs<T>> OnResult;

        public ActionsheetWithResultSegment(string text, Func<Task<T>> result) : base(text, null)
        {
            this.result = result;
        }

        protected override async Task RunAction(object parameter)
        {
            var value = await result();
            OnResult?.Invoke(this, new ActionsheetSegmentResultEventArgs<T>(value, ShouldPopActionsheet));
        }
    }
}
