/*
 * Source data for configuring the iOS task list widget: projects, labels and the starred task list
 * name, plus an IsUpdated flag.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.iOSWidget
{
    public class GetTaskListWidgetConfigurationSourceResponse
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool IsUpdated { get; set; }
        public IReadOnlyList<ProjectItem> Projects { get; set; }
        public IReadOnlyList<LabelItem> Labels { get; set; }
        /// <summary>
        /// Include makes Json.NET write this string even when null.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public string StarredTaskListName { get; set; }

        public class ProjectItem
        {
            /// <summary>
            /// Raw long ids rather than typed ids, with colors as plain strings.
            /// </summary>
            public long ProjectId { get; set; }
            public string Name { get; set; }
            public string Color { get; set; }
            /// <summary>
            /// Nullable, so the inbox flag can be left out.
            /// </summary>
            public bool? IsInbox { get; set; }
        }

        public class LabelItem
        {
            public long LabelDefinitionId { get; set; }
            public string Name { get; set; }
            public string Color { get; set; }
        }
    }
}
