/*
 * Describes which routine scopes a user may choose from and whether a choice is required.
 * NoSelection requires none, and Any offers all three scopes.
 */
using System;
using System.Collections.Generic;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Logics
{
    public class RoutineApplicableScopeOptions
    {
        public static readonly RoutineApplicableScopeOptions NoSelection =
            new RoutineApplicableScopeOptions(false, Array.Empty<RoutineApplicableScope>());

        public static readonly RoutineApplicableScopeOptions Any = new RoutineApplicableScopeOptions(
            RoutineApplicableScope.All, RoutineApplicableScope.Only, RoutineApplicableScope.After);

        public bool RequireSelection { get; }
        public IReadOnlyList<RoutineApplicableScope> SelectableScopes { get; }

        private RoutineApplicableScopeOptions(bool requireSelection,
            IReadOnlyList<RoutineApplicableScope> selectableScopes)
        {
            // A required choice with no scopes to pick from throws ArgumentException; NoSelection
            // avoids this by passing false.
            if (requireSelection && (selectableScopes == null || selectableScopes.IsEmpty()))
            {
                throw new ArgumentException();
            }

            this.RequireSelection = requireSelection;
            this.SelectableScopes = selectableScopes;
        }

        /// <summary>
        /// Always requires a selection, so calling it with no scopes throws.
        /// </summary>
        public RoutineApplicableScopeOptions(params RoutineApplicableScope[] scopes)
            : this(true, scopes)
        {
        }
    }
}
