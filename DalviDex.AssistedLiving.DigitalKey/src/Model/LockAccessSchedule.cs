/*
 * Access schedule for one organization, holding its time items and the result of the last
 * evaluation, which it exposes as bindable properties. The evaluation state is the single source
 * for AccessIsDenied and AccessDeniedReason. Setting it raises change notifications for all three
 * properties, so bound views refresh together.
 */
using System.ComponentModel;
using SharedCore.Model;
using SharedResources.Resources;

namespace DalviDex.AssistedLiving.DigitalKey.Model
{
    public class LockAccessSchedule : IdentifiableObject, INotifyPropertyChanged
    {
        internal LockAccessScheduleItemCollection Items { get; set; } = new LockAccessScheduleItemCollection();

        public string OrganizationId { get; internal set; } = string.Empty;

        public LockAccessScheduleType ScheduleType { get; internal set; }
        
        private LockAccessScheduleState lastLockAccessScheduleEvaluationState;

        public string AccessDeniedReason
        {
            // Only the two denied states listed here get a localized text; Allowed and any state
            // not listed give an empty string.
            get
            {
                switch (LastLockAccessScheduleEvaluationState)
                {
                    case LockAccessScheduleState.DeniedAccordningToSchedule:
                        return SharedResource.TextLockAccessDeniedBySchedule;

                    case LockAccessScheduleState.DeniedUnableToVerifyTime:
                        return SharedResource.TextLockAccessDeniedByNoTimeCheck;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Any state other than Allowed counts as denied, including states that have no reason
        /// text.
        /// </summary>
        public bool AccessIsDenied => LastLockAccessScheduleEvaluationState != LockAccessScheduleState.Allowed;

        /// <summary>
        /// Last known state of the scheduled access is denied check.
        /// </summary>
        public LockAccessScheduleState LastLockAccessScheduleEvaluationState
        {
            get => lastLockAccessScheduleEvaluationState;
            // AccessDeniedReason and AccessIsDenied are computed and have no setters, so this
            // setter must notify for them; otherwise bindings would keep stale values.
            internal set
            {
                lastLockAccessScheduleEvaluationState = value;
                OnPropertyChanged(nameof(LastLockAccessScheduleEvaluationState));
                OnPropertyChanged(nameof(AccessDeniedReason));
                OnPropertyChanged(nameof(AccessIsDenied));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
