/*
 * Builds the colour picker list for a project: every standard colour is marked as selected when it
 * equals the given colour, and as used when another unfinished project already has it as its
 * default colour.
 */
using System.Collections.Generic;
using System.Linq;
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Logics.Procedures.Common
{
    public class ColorSelection : ProcedureBase
    {
        public IReadOnlyList<ColorSelectionItem> GetProjectColors(Color selectedColor, ClientProjectId? id)
        {
            using var repo = Repositories.DbRepositories.ColorSelection();
            // Leaving out the project's own id keeps its current colour from showing as used. With
            // a null id, every unfinished project counts.
            var usedColors = repo.GetUnfinishedProjects()
                .Where(x => x.ProjectId != id)
                .Select(x => x.DefaultColor)
                .ToHashSet();
            return KnownColors.StandardColors.Select(x => new ColorSelectionItem(x, x == selectedColor, usedColors.Contains(x))).ToArray();
        }
    }

    public class ColorSelectionItem : SelectionItem<Color>
    {
        public bool IsUsed { get; }

        public ColorSelectionItem(Color data, bool isSelected, bool isUsed) : base(data, isSelected)
        {
            IsUsed = isUsed;
        }
    }
}
