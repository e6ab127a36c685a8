using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Procedures.ToDo
{
    /// <summary>
    /// Renames the user's starred task list. The input is validated first. The new name and a
    /// single client timestamp are then written inside a repository transaction, and afterwards the
    /// cached user preference is refreshed so readers pick up the new name.
    /// </summary>
    public class StarredListEdit : ProcedureBase
    {
        /// <summary>
        /// A failed validation is returned unchanged and nothing is written. On success the method
        /// returns a fresh success result.
        /// </summary>
        public LogicResult UpdateStarredTaskListName(Input input)
        {
            var validationResult = input.Validate();
            if (!validationResult.IsSucceeded)
            {
                return validationResult;
            }

            // The clock is read once, before the transaction, so the stored timestamp does not
            // depend on how long the write takes.
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;

            using (var repository = DbRepositories.StarredListEditWithTransaction())
            {
                // CompleteTransaction runs only if this update returns normally. If the update
                // throws, the using block still disposes the repository, but the transaction is
                // never completed.
                repository.UpdateStarredTaskListName(input.Name, now);
                repository.CompleteTransaction();
            }

            // The refresh runs after the using block, once the repository and its transaction are
            // disposed.
            GarvivikApplication.Current.UserContext.UserPreference.Refresh();

            return LogicResult.Success();
        }

        /// <summary>
        /// Holds the new name together with a second string that is used only as an argument to the
        /// required-text check.
        /// </summary>
        public class Input
        {
            public string Name { get; }

            public string NameDisplayName { get; }

            public Input(string name, string nameDisplayName)
            {
                Name = name;
                NameDisplayName = nameDisplayName;
            }

            /// <summary>
            /// Returns the validator's failure as is. Otherwise it returns a new success result.
            /// </summary>
            public LogicResult Validate()
            {
                var result = GeneralValidator.ValidateRequiredText(Name, NameDisplayName, TextValidationType.Text);
                if (!result.IsSucceeded)
                {
                    return result;
                }

                return LogicResult.Success();
            }
        }
    }
}
