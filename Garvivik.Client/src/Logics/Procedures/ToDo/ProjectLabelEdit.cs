/*
 * Edits a single project label. The constructor derives a save-enabled flag from the current name
 * and color. Initialize must run before use: with an Id it loads the stored label, and without one
 * it prepares a new label with an unused color. Save and Delete write through a transactional
 * repository and then reload the calendar set items. InitialName and InitialColor are the baseline
 * that the save flag compares against.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Garvivik.Client.Logics.Procedures.Common;
using Garvivik.Client.Reactive;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Logics.Procedures.ToDo
{
    public class ProjectLabelEdit : ProcedureBase
    {
        /// <summary>
        /// True only when the name is non-empty and the name or color differs from the initial
        /// values. With initial "A" and red, leaving both unchanged gives false, and switching to
        /// blue gives true.
        /// </summary>
        private readonly IReadOnlyReactiveProperty<bool> canSave;

        public ClientProjectGlobalLabelDefinitionId? Id { get; }
        /// <summary>
        /// Set in Initialize: copied from the loaded item, or false for a new label.
        /// </summary>
        private bool CanDelete { set; get; }

        public string InitialName { private set; get; } = "";

        public Color InitialColor { private set; get; }

        public IReactiveProperty<string> CurrentName { get; } = new ReactiveProperty<string>();

        public IReactiveProperty<Color> CurrentColor { get; } = new ReactiveProperty<Color>();

        public string CurrentNameDisplayName { set; get; } = "ラベル名";

        public ProjectLabelEdit(ClientProjectGlobalLabelDefinitionId? id)
        {
            // The lambda reads InitialName and InitialColor each time it runs, so it uses the
            // values that Initialize assigns later rather than those present at construction.
            var canSave = CurrentName.CombineLatest(CurrentColor, (name, color) => !string.IsNullOrEmpty(name) && (name != InitialName || color != InitialColor));
            Id = id;
            this.canSave = new ReadOnlyReactiveProperty<bool>(canSave);
        }

        public void Initialize()
        {
            if (Id != null)
            {
                using var repository = DbRepositories.LabelEdit();
                var item = new LabelEditItem(repository.GetById(Id.Value));
                CanDelete = item.CanDelete;
                CurrentName.Value = InitialName = item.Name;
                CurrentColor.Value = InitialColor = item.Color;
            }
            else
            {
                IReadOnlyList<Color> colorStrings;
                using (var repository = DbRepositories.LabelEdit())
                {
                    colorStrings = repository.GetAllProjectLabels().ConvertAll(x => new LabelEditItem(x).Color);
                }

                CanDelete = false;
                CurrentName.Value = InitialName = "";
                // Shuffles the label colors that no existing project label uses and takes the
                // first. The cast to Color? makes FirstOrDefault give null when every color is
                // taken, and the fallback then picks any known label color at random.
                CurrentColor.Value = InitialColor = Enumerable.Shuffle(KnownColors.LabelColors.Except(colorStrings)).Cast<Color?>().FirstOrDefault() ?? RandomUtil.RandomOne(KnownColors.LabelColors);
            }
        }

        /// <summary>
        /// Marks only the color equal to CurrentColor as selected; the third argument is always
        /// false.
        /// </summary>
        public IReadOnlyList<ColorSelectionItem> GetColors() => KnownColors.LabelColors.Select(x => new ColorSelectionItem(x, x == CurrentColor.Value, false)).ToArray();

        public LogicResult<ClientProjectGlobalLabelDefinitionId> Save() => CreateOrUpdate(Id, CurrentName.Value, CurrentColor.Value);

        public void Delete()
        {
            // A label that was never saved has no stored row to delete.
            if (!Id.HasValue)
            {
                return;
            }

            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            using (var repository = DbRepositories.LabelEditWithTransaction())
            {
                // The label and its task labels get the same deletion time and share one
                // transaction, completed only after both calls.
                repository.Delete(Id.Value, now);
                repository.DeleteTaskLabels(Id.Value, now);
                repository.CompleteTransaction();
            }

            GarvivikApplication.Current.Calendar.CalendarSetItems.Reload();
        }

        private LogicResult<ClientProjectGlobalLabelDefinitionId> CreateOrUpdate(ClientProjectGlobalLabelDefinitionId? labelDefinitionId, string name, Color color)
        {
            var validationResult = GeneralValidator.ValidateText(name, CurrentNameDisplayName, TextValidationType.Text);
            if (!validationResult.IsSucceeded)
            {
                // A failed validation returns before any write, carrying the default id.
                return validationResult.OfType<ClientProjectGlobalLabelDefinitionId>(default);
            }

            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            if (labelDefinitionId.HasValue)
            {
                using var repository = DbRepositories.LabelEditWithTransaction();
                // Changes only name, color and update time on the stored data, so other fields
                // keep their values.
                var data = repository.GetById(labelDefinitionId.Value).Data;
                data.Name = name;
                data.Color = color;
                data.ClientUpdatedAt = now;
                repository.Update(data);
                repository.CompleteTransaction();
            }
            else
            {
                using var repository = DbRepositories.LabelEditWithTransaction();
                // Insert's returned id replaces the null id, so the success result below always
                // carries a value.
                labelDefinitionId = repository.Insert(new ProjectGlobalLabelDefinitionData
                {
                    UserId = UserId,
                    Name = name,
                    Color = color,
                    ClientCreatedAt = now,
                    ClientUpdatedAt = now,
                    ClientDeletedAt = null,
                });
                repository.CompleteTransaction();
            }

            GarvivikApplication.Current.Calendar.CalendarSetItems.Reload();
            return LogicResult.Success(labelDefinitionId.Value);
        }
    }
}
