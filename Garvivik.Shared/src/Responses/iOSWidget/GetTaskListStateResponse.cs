/*
 * State sent to the iOS task list widget: feature and update flags, a fetch interval, and task
 * list sources, each with a date, source type, optional object id, name, task count and task
 * items. Every Include attribute makes Json.NET write that bool or int even when false or 0.
 */
using System;
using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.iOSWidget
{
    public class GetTaskListStateResponse
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool IsFeatureEnabled { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool IsUpdated { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int FetchIntervalSeconds { get; set; }
        /// <summary>
        /// Array of sources; each TaskListSource holds its own tasks.
        /// </summary>
        public TaskListSource[] Sources { get; set; }

        public class TaskListSource
        {
            public UserDate Date { get; set; }
            public TaskListWidgetSourceType Type { get; set; }
            /// <summary>
            /// Raw nullable long rather than a typed id, so the source Type tells how to read it.
            /// </summary>
            public long? ObjectId { get; set; }
            public string Name { get; set; }
            /// <summary>
            /// Sent separately from Tasks, so it can differ from the length of the Tasks array.
            /// </summary>
            [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
            public int TaskCount { get; set; }
            public TaskItem[] Tasks { get; set; }
        }

        public class TaskItem
        {
            [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
            public int HierarchicalLevel { get; set; }
            /// <summary>
            /// A plain string, unlike the Media.Color used by other widget replies.
            /// </summary>
            public string Color { get; set; }
            [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
            public bool HasFinished { get; set; }
            public string Title { get; set; }
            [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
            public bool IsStarred { get; set; }
        }
    }
}
