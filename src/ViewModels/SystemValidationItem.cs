/*
 * Wraps one prerequisite check for display, exposing its title and an observable Result and
 * Description. ValidateAsync first shows an indeterminate state, then runs the check and publishes
 * the outcome, treating a cancelled check as Indeterminate.
 */
namespace EmbeddedUI.ViewModels
{
    using System.Threading.Tasks;
    using CommunityToolkit.Mvvm.ComponentModel;
    using EmbeddedUI.Services.SystemValidation;
    using Microsoft.Extensions.Localization;

    public class SystemValidationItem : ObservableObject
    {
        private readonly IPrerequisiteCheck _prerequisiteCheck;
        private CheckResultStatus _result;
        private LocalizedString _description;

        public SystemValidationItem(IPrerequisiteCheck prerequisiteCheck)
        {
            _prerequisiteCheck = prerequisiteCheck;
            // The item starts with no description; Result keeps the enum's default until
            // ValidateAsync runs.
            Description = null;
        }

        public LocalizedString Title => _prerequisiteCheck.Title;

        public LocalizedString Description
        {
            get => _description;
            private set => SetProperty(ref _description, value);
        }

        public CheckResultStatus Result
        {
            get => _result;
            private set => SetProperty(ref _result, value);
        }

        public async Task ValidateAsync()
        {
            SetResult(new PrerequisiteCheckResult(
                    CheckResultStatus.Indeterminate));

            // ContinueWith turns a cancelled task into Indeterminate. For a faulted task, reading
            // task.Result throws an AggregateException, which comes out of this await.
            var checkResult = await _prerequisiteCheck.ValidateAsync()
                .ContinueWith(task =>
                {
                    if (task.IsCanceled)
                    {
                        return new PrerequisiteCheckResult(CheckResultStatus.Indeterminate);
                    }

                    return task.Result;
                });

            SetResult(checkResult);
        }

        private void SetResult(PrerequisiteCheckResult checkResult)
        {
            Result = checkResult.Status;
            Description = checkResult.Detail;
        }
    }
}
