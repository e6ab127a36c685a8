// Stands in for the app's API server: the User and UserAuthentication areas (anonymous users,
// accounts, login/logout, client renewal, e-mail/password/screen-name changes, push tokens).
// Mails are recorded in the store, never sent.
using System;
using System.Linq;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using Garvivik.Shared.Requests;
using Garvivik.Shared.Responses;
using Garvivik.Shared.Responses.Synchronization;
using Garvivik.Shared.Serialization;
using Microsoft.AspNetCore.Builder;

namespace GarvivikApi
{
    public static class UserApi
    {
        public static void Map(WebApplication app, Store store)
        {
            app.Post<CreateUserRequest, CreateUserResponse>(store, "UserAuthentication/CreateUser", call =>
            {
                var r = call.Request;
                return NewUser(store, r.DeviceType, r.DeviceAttribute, r.DeviceName, r.OS, r.OSVersion, r.AppVersion);
            });

            app.Post<LoginRequest, LoginResponse>(store, "UserAuthentication/Login", call =>
            {
                var r = call.Request;
                var name = r.ScreenNameOrEmailAddress?.Trim();
                var user = store.Users.FirstOrDefault(x => x.RegistrationType == (int)RegistrationType.Registered &&
                    (string.Equals(x.EmailAddress, name, StringComparison.OrdinalIgnoreCase) || x.ScreenName == name));
                if (user == null || !Store.VerifyPassword(Password.UnsafeGetValue(r.Password), user.PasswordHash))
                    throw new ApiException(400, "InvalidAuth", "ユーザー名またはパスワードが違います。");
                var client = NewClient(store, user.UserId, r.DeviceType, r.DeviceAttribute, r.DeviceName, r.OS, r.OSVersion, r.AppVersion);
                return new LoginResponse { User = ToResponse(user), UserClient = ToResponse(client) };
            });

            app.Post<LogoutRequest, LogoutResponse>(store, "UserAuthentication/Logout", call =>
            {
                call.RequireClient().Revoked = true;
                return new LogoutResponse();
            });

            app.Post<RenewClientRequest, RenewClientResponse>(store, "UserAuthentication/RenewClient", call =>
            {
                var old = call.RequireClient();
                var r = call.Request;
                var client = NewClient(store, old.UserId, r.DeviceType, r.DeviceAttribute, r.DeviceName, r.OS, r.OSVersion, r.AppVersion);
                client.PushNotificationToken = old.PushNotificationToken;
                old.Revoked = true;
                return new RenewClientResponse { UserClient = ToResponse(client) };
            });

            app.Post<RegisterAccountInfoRequest, RegisterAccountInfoResponse>(store, "UserAuthentication/RegisterAccountInfo", call =>
            {
                var user = call.RequireUser();
                var r = call.Request;
                if (user.RegistrationType == (int)RegistrationType.Registered)
                    throw ApiServer.BadRequest("AlreadyRegistered", "すでに登録されています。");
                RequireEmailAvailable(store, r.EmailAddress, user);
                RequirePassword(r.Password);
                user.EmailAddress = r.EmailAddress.Trim();
                user.PasswordHash = Store.HashPassword(Password.UnsafeGetValue(r.Password));
                user.RegistrationType = (int)RegistrationType.Registered;
                user.RegisteredAt = user.UpdatedAt = DateTimeOffset.UtcNow;
                store.Record("Mail:AccountRegistered", user.UserId, $"To: {user.EmailAddress}");
                return new RegisterAccountInfoResponse { User = ToResponse(user) };
            });

            app.Post<GetEmailAddressAvailabilityRequest, GetEmailAddressAvailabilityResponse>(store, "User/GetEmailAddressAvailability", call =>
            {
                RequireEmailAvailable(store, call.Request.EmailAddress, call.Client == null ? null : store.FindUser(call.Client.UserId));
                return new GetEmailAddressAvailabilityResponse();
            });

            app.Post<ChangeEmailAddressRequest, ChangeEmailAddressResponse>(store, "User/ChangeEmailAddress", call =>
            {
                var user = call.RequireUser();
                RequireEmailAvailable(store, call.Request.NewEmailAddress, user);
                store.Record("Mail:EmailAddressChanged", user.UserId, $"To: {call.Request.NewEmailAddress} (was {user.EmailAddress})");
                user.EmailAddress = call.Request.NewEmailAddress.Trim();
                user.UpdatedAt = DateTimeOffset.UtcNow;
                return new ChangeEmailAddressResponse();
            });

            app.Post<ChangeScreenNameRequest, ChangeScreenNameResponse>(store, "User/ChangeScreenName", call =>
            {
                var user = call.RequireUser();
                var name = call.Request.NewScreenName?.Trim();
                if (string.IsNullOrEmpty(name) || name.Contains('@'))
                    throw ApiServer.BadRequest("InvalidScreenName", "使用できないユーザー名です。");
                if (store.Users.Any(x => x != user && x.ScreenName == name))
                    throw ApiServer.BadRequest("ScreenNameUnavailable", "このユーザー名はすでに使われています。");
                user.ScreenName = name;
                user.UpdatedAt = DateTimeOffset.UtcNow;
                return new ChangeScreenNameResponse();
            });

            app.Post<ChangePasswordRequest, ChangePasswordResponse>(store, "UserAuthentication/ChangePassword", call =>
            {
                var user = call.RequireUser();
                if (!Store.VerifyPassword(Password.UnsafeGetValue(call.Request.Password), user.PasswordHash))
                    throw ApiServer.BadRequest("InvalidAuth", "パスワードが違います。");
                RequirePassword(call.Request.NewPassword);
                user.PasswordHash = Store.HashPassword(Password.UnsafeGetValue(call.Request.NewPassword));
                user.UpdatedAt = DateTimeOffset.UtcNow;
                // The user's other clients are asked to confirm the new password.
                foreach (var other in store.Clients.Where(x => x.UserId == user.UserId && !x.Revoked && x != call.Client))
                    other.PendingDirectives.Add(nameof(ServerDirectiveKind.CheckPassword));
                return new ChangePasswordResponse();
            });

            app.Post<CheckPasswordRequest, CheckPasswordResponse>(store, "UserAuthentication/CheckPassword", call =>
            {
                if (!Store.VerifyPassword(Password.UnsafeGetValue(call.Request.Password), call.RequireUser().PasswordHash))
                    throw ApiServer.BadRequest("InvalidAuth", "パスワードが違います。");
                return new CheckPasswordResponse();
            });

            app.Post<SendPasswordResetMailRequest, SendPasswordResetMailResponse>(store, "UserAuthentication/SendPasswordResetMail", call =>
            {
                var email = call.Request.EmailAddress?.Trim();
                var user = store.Users.FirstOrDefault(x => string.Equals(x.EmailAddress, email, StringComparison.OrdinalIgnoreCase));
                // Whether the address is known is not revealed; a mail is recorded only for a known one.
                if (user != null)
                    store.Record("Mail:PasswordReset", user.UserId, $"To: {user.EmailAddress}; ResetToken: {Store.NewToken()}");
                return new SendPasswordResetMailResponse();
            });

            app.Post<RegisterPushNotificationTokenRequest, RegisterPushNotificationTokenResponse>(store, "UserAuthentication/RegisterPushNotificationToken", call =>
            {
                var client = call.RequireClient();
                client.PushNotificationToken = call.Request.PushNotificationToken;
                client.UpdatedAt = DateTimeOffset.UtcNow;
                return new RegisterPushNotificationTokenResponse();
            });
        }

        /// <summary>An anonymous user with its first client and starting objects.</summary>
        public static CreateUserResponse NewUser(Store store, DeviceTypes deviceType, DeviceAttribute deviceAttribute,
            DeviceName deviceName, string os, string osVersion, string appVersion)
        {
            var now = DateTimeOffset.UtcNow;
            var user = new UserRecord
            {
                UserId = store.IssueIds(1),
                RegistrationType = (int)RegistrationType.Unregistered,
                CreatedAt = now,
                UpdatedAt = now,
            };
            store.Users.Add(user);
            var client = NewClient(store, user.UserId, deviceType, deviceAttribute, deviceName, os, osVersion, appVersion);
            return CreateInitialObjects(store, user, client);
        }

        private static void RequireEmailAvailable(Store store, string email, UserRecord self)
        {
            email = email?.Trim();
            if (string.IsNullOrEmpty(email) || !email.Contains('@') || email.StartsWith('@') || email.EndsWith('@'))
                throw ApiServer.BadRequest("InvalidEmailAddress", "メールアドレスの形式が正しくありません。");
            if (store.Users.Any(x => x != self && string.Equals(x.EmailAddress, email, StringComparison.OrdinalIgnoreCase)))
                throw ApiServer.BadRequest("EmailAddressUnavailable", "このメールアドレスはすでに使われています。");
        }

        private static void RequirePassword(Password password)
        {
            if ((Password.UnsafeGetValue(password)?.Length ?? 0) < 6)
                throw ApiServer.BadRequest("InvalidPassword", "パスワードは6文字以上にしてください。");
        }

        private static ClientRecord NewClient(Store store, long userId, DeviceTypes deviceType, DeviceAttribute deviceAttribute,
            DeviceName deviceName, string os, string osVersion, string appVersion)
        {
            var now = DateTimeOffset.UtcNow;
            var client = new ClientRecord
            {
                UserClientId = store.IssueIds(1),
                UserId = userId,
                Token = Store.NewToken(),
                DeviceType = (int)deviceType,
                DeviceAttribute = (int)deviceAttribute,
                DeviceModelName = DeviceName.UnsafeGetModelName(deviceName),
                DevicePersonalName = DeviceName.UnsafeGetPersonalName(deviceName),
                OS = os,
                OSVersion = osVersion,
                AppVersion = appVersion,
                CreatedAt = now,
                UpdatedAt = now,
            };
            store.Clients.Add(client);
            if (!store.Objects.Values.Any(x => x.Kind == nameof(SyncResponse.DailyReminderPreferences) && x.UserId == userId))
            {
                var reminder = NewDailyReminderPreference(store, client);
                store.PutObject(userId, 0, nameof(SyncResponse.DailyReminderPreferences), SyncApi.IdText(reminder.DailyReminderPreferenceId), Serializer.Serialize(reminder));
            }
            return client;
        }

        /// <summary>
        /// The user's daily reminder setting, made with the user's first client: the client reads the
        /// one whose UserClientId is 0 (the user's own, not one client's). It starts undecided
        /// (IsEnabled null, i.e. off) with the default margin.
        /// </summary>
        private static DailyReminderPreferenceResponse NewDailyReminderPreference(Store store, ClientRecord client) => new DailyReminderPreferenceResponse
        {
            DailyReminderPreferenceId = new DailyReminderPreferenceId(store.IssueIds(1)),
            UserClientId = new UserClientId(0),
            IsEnabled = null,
            MarginMinutes = DefaultValues.DailyReminderPreference.MarginMinutes,
            ClientCreatedAt = Jst(client.CreatedAt),
            ClientUpdatedAt = Jst(client.CreatedAt),
        };

        public static JstClientDateTime Jst(DateTimeOffset value) => new JstClientDateTime(value);

        public static JstServerDateTime JstServer(DateTimeOffset value)
            => JstServerDateTime.Deserialize(value.ToOffset(TimeSpan.FromHours(9)).Ticks / 10);

        public static UserResponse ToResponse(UserRecord user) => new UserResponse
        {
            UserId = new UserId((int)user.UserId),
            EmailAddress = user.EmailAddress,
            ScreenName = user.ScreenName,
            Name = user.Name,
            RegistrationType = (RegistrationType)user.RegistrationType,
            IsAdHidden = false,
            RegisteredAt = user.RegisteredAt is { } at ? JstServer(at) : null,
            ClientCreatedAt = Jst(user.CreatedAt),
            ClientUpdatedAt = Jst(user.UpdatedAt),
        };

        public static UserClientResponse ToResponse(ClientRecord client) => new UserClientResponse
        {
            UserClientId = new UserClientId(client.UserClientId),
            ClientAuthenticationToken = new PlainAuthenticationToken(client.Token),
            DeviceType = (DeviceTypes)client.DeviceType,
            DeviceAttribute = (DeviceAttribute)client.DeviceAttribute,
            DeviceName = client.DevicePersonalName ?? client.DeviceModelName,
            OS = client.OS,
            OSVersion = client.OSVersion,
            AppVersion = client.AppVersion,
            ClientCreatedAt = Jst(client.CreatedAt),
            ClientUpdatedAt = Jst(client.UpdatedAt),
        };

        /// <summary>
        /// A new user's starting objects (inbox calendar, folders, notebook, diarybook, default calendar set,
        /// the references naming them, preferences). They go into the store like synced objects, so the
        /// user's other clients receive them too.
        /// </summary>
        private static CreateUserResponse CreateInitialObjects(Store store, UserRecord user, ClientRecord client)
        {
            var now = Jst(user.CreatedAt);
            T Stamp<T>(T x) where T : SynchronizationResponseBase
            {
                x.ClientCreatedAt = now;
                x.ClientUpdatedAt = now;
                return x;
            }

            var calendar = Stamp(new CalendarResponse
            {
                CalendarId = new CalendarId(store.IssueIds(1)), Name = "マイカレンダー",
                DefaultColor = DefaultValues.CalendarLabelDefinition.InboxCategoryColor, Attributes = CalendarAttributes.Inbox,
            });
            var projectFolder = Stamp(new ProjectFolderResponse { ProjectFolderId = new ProjectFolderId(store.IssueIds(1)), Name = "", Attributes = ProjectFolderAttributes.System });
            var projectId = new ProjectId(store.IssueIds(1));
            var project = Stamp(new ProjectResponse
            {
                ProjectId = projectId, ProjectFolderId = new AnyOfObjectId<ProjectFolderId, ProjectId>(projectFolder.ProjectFolderId),
                RootProjectId = projectId, Name = DefaultValues.Notebook.InboxName,
                DefaultColor = DefaultValues.CalendarLabelDefinition.InboxCategoryColor, Attributes = ProjectAttributes.Inbox,
            });
            var noteFolder = Stamp(new NoteFolderResponse { NoteFolderId = new NoteFolderId(store.IssueIds(1)), Name = "", Attributes = NoteFolderAttributes.Inbox });
            var notebook = Stamp(new NotebookResponse
            {
                NotebookId = new NotebookId(store.IssueIds(1)), NoteFolderId = noteFolder.NoteFolderId,
                Name = DefaultValues.Notebook.InboxName, Attributes = NotebookAttributes.Inbox,
            });
            var diarybook = Stamp(new DiarybookResponse { DiarybookId = new DiarybookId(store.IssueIds(1)), Name = "日記", Attributes = DiarybookAttributes.Inbox });
            var calendarSet = Stamp(new CalendarSetResponse { CalendarSetId = new CalendarSetId(store.IssueIds(1)), Name = "", Attributes = CalendarSetAttributes.DefaultCalendarSet });
            // The inbox calendar's labels: the inbox label new schedules take, and the label of
            // schedules made from stamps; both shown in the default calendar set.
            CalendarLabelDefinitionResponse Label(string name, Color color, CalendarLabelDefinitionAttributes attributes) => Stamp(new CalendarLabelDefinitionResponse
            {
                CalendarLabelDefinitionId = new CalendarLabelDefinitionId(store.IssueIds(1)), CalendarId = calendar.CalendarId,
                Name = name, Color = color, Attributes = attributes,
            });
            var labels = new[]
            {
                Label(calendar.Name, DefaultValues.CalendarLabelDefinition.InboxCategoryColor, CalendarLabelDefinitionAttributes.Inbox),
                Label("スタンプ", DefaultValues.InteropCategory.StampCategoryColorId.ToColor(), CalendarLabelDefinitionAttributes.Stamp),
            };
            var positions = labels.Select((label, i) => Stamp(new CalendarSetItemPositionResponse
            {
                CalendarSetItemPositionId = new CalendarSetItemPositionId(store.IssueIds(1)), CalendarSetId = calendarSet.CalendarSetId,
                ItemType = CalendarSetItemType.CalendarLabel,
                ItemId = new AnyOfObjectId<CalendarLabelDefinitionId, ExternalCalendarId, ProjectId, ReadOnlyCalendarId>(label.CalendarLabelDefinitionId),
                Position = i,
            })).ToArray();
            UserDefaultCalendarLabelDefinitionPreferenceResponse Default(DefaultCalendarLabelTarget target, CalendarLabelDefinitionResponse label) => Stamp(new UserDefaultCalendarLabelDefinitionPreferenceResponse
            {
                UserDefaultCalendarLabelDefinitionPreferenceId = new UserDefaultCalendarLabelDefinitionPreferenceId(store.IssueIds(1)),
                DefaultCalendarLabelTarget = target, CalendarLabelDefinitionId = label.CalendarLabelDefinitionId, IsActive = true,
            });
            var defaults = new[] { Default(DefaultCalendarLabelTarget.Schedule, labels[0]), Default(DefaultCalendarLabelTarget.StampSchedule, labels[1]) };
            var reminder = Serializer.Deserialize<DailyReminderPreferenceResponse>(store.Objects.Values.Single(x =>
                x.Kind == nameof(SyncResponse.DailyReminderPreferences) && x.UserId == user.UserId).Json);

            UserSpecialObjectReferenceResponse Reference(SpecialObjectReferenceType type, IObjectId<long> id) => Stamp(new UserSpecialObjectReferenceResponse
            {
                UserSpecialObjectReferenceId = new UserSpecialObjectReferenceId(store.IssueIds(1)),
                ObjectReferenceType = type,
                ObjectId = new AnyOfObjectId<CalendarId, ProjectFolderId, ProjectId, NoteFolderId, NotebookId, DiarybookId, CalendarSetId>(id.UnsafeGetValue()),
            });
            var references = new[]
            {
                Reference(SpecialObjectReferenceType.InboxCalendar, calendar.CalendarId),
                Reference(SpecialObjectReferenceType.SystemProjectFolder, projectFolder.ProjectFolderId),
                Reference(SpecialObjectReferenceType.InboxProject, project.ProjectId),
                Reference(SpecialObjectReferenceType.InboxNoteFolder, noteFolder.NoteFolderId),
                Reference(SpecialObjectReferenceType.InboxNotebook, notebook.NotebookId),
                Reference(SpecialObjectReferenceType.InboxDiarybook, diarybook.DiarybookId),
                Reference(SpecialObjectReferenceType.DefaultCalendarSet, calendarSet.CalendarSetId),
            };
            // Every enum the client switches on gets a defined value (none of them has a 0 member).
            var preference = Stamp(new UserPreferenceResponse
            {
                HeadDayOfWeek = DayOfWeeks.Sunday, HolidayDayOfWeeks = DayOfWeeks.Sunday | DayOfWeeks.Saturday,
                InitialCalendarType = InitialCalendarType.Month, MonthlyCalendarType = MonthlyCalendarType.Vertical,
                DefaultCalendarType = CalendarType.Garvivik, DefaultScheduleType = DefaultScheduleType.Normal,
                AlldayEventAppearance = CalendarEventAppearance.BackgroundColored, NormalEventAppearance = CalendarEventAppearance.TextColored,
                StampScheduleShowType = StampScheduleShowType.StampAndSchedule,
                // The calendar shows a new user's unfinished tasks (the settings only switch finished ones on and off).
                TasksVisibility = TasksVisibility.Incomplete,
                // The starred list's name is never null on the client (UserPreferenceData); a new user's is the starred list's own name.
                StarredTaskListName = "スター付き",
            });
            var appPreference = Stamp(new UserAppPreferenceResponse { NoteSortType = NoteSortType.UpdatedAt });

            var response = new CreateUserResponse
            {
                User = ToResponse(user),
                UserClient = ToResponse(client),
                UserPreference = preference,
                UserAppPreference = appPreference,
                UserSpecialObjectReferences = references,
                Calendars = new[] { calendar },
                CalendarLabelDefinitions = labels,
                CalendarSetItemPositions = positions,
                UserDefaultCalendarLabelDefinitionPreferences = defaults,
                DailyReminderPreferences = new[] { reminder },
                CalendarSets = new[] { calendarSet },
                Diarybooks = new[] { diarybook },
                Notebooks = new[] { notebook },
                NoteFolders = new[] { noteFolder },
                Projects = new[] { project },
                ProjectFolders = new[] { projectFolder },
            };

            void Put(string kind, object id, object value) => store.PutObject(user.UserId, 0, kind, SyncApi.IdText(id), Serializer.Serialize(value));
            Put(nameof(SyncResponse.Calendars), calendar.CalendarId, calendar);
            Put(nameof(SyncResponse.ProjectFolders), projectFolder.ProjectFolderId, projectFolder);
            Put(nameof(SyncResponse.Projects), project.ProjectId, project);
            Put(nameof(SyncResponse.NoteFolders), noteFolder.NoteFolderId, noteFolder);
            Put(nameof(SyncResponse.Notebooks), notebook.NotebookId, notebook);
            Put(nameof(SyncResponse.Diarybooks), diarybook.DiarybookId, diarybook);
            Put(nameof(SyncResponse.CalendarSets), calendarSet.CalendarSetId, calendarSet);
            foreach (var label in labels)
                Put(nameof(SyncResponse.CalendarLabelDefinitions), label.CalendarLabelDefinitionId, label);
            foreach (var position in positions)
                Put(nameof(SyncResponse.CalendarSetItemPositions), position.CalendarSetItemPositionId, position);
            foreach (var labelDefault in defaults)
                Put(nameof(SyncResponse.UserDefaultCalendarLabelDefinitionPreferences), labelDefault.UserDefaultCalendarLabelDefinitionPreferenceId, labelDefault);
            foreach (var reference in references)
                Put(nameof(SyncResponse.UserSpecialObjectReferences), reference.UserSpecialObjectReferenceId, reference);
            Put(nameof(SyncResponse.UserPreference), user.UserId, preference);
            Put(nameof(SyncResponse.UserAppPreference), user.UserId, appPreference);
            return response;
        }
    }
}
