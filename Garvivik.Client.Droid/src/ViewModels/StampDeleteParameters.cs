/*
 * Immutable bundle of what a stamp deletion needs: the stamp key, an origin date, whether to ask
 * for confirmation, and the routine scope options. The constructor stores each value as given,
 * with no checks.
 */
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels {
  public class StampDeleteParameters {
    public StampIdKey   StampIdKey               {get;}
    public UserDate     OriginDate               {get;}
    public bool         RequireDeleteConfirmation {get;}
    public RoutineApplicableScopeOptions Options {get;}

    public StampDeleteParameters(StampIdKey stampIdKey, UserDate originDate, bool requireDeleteConfirmation, RoutineApplicableScopeOptions options) {
      StampIdKey                = stampIdKey;
      OriginDate                = originDate;
      RequireDeleteConfirmation = requireDeleteConfirmation;
      Options                   = options;
    }
  }
}
