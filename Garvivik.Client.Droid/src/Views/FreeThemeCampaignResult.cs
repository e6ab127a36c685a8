/*
 * A view result with one flag telling whether the free theme campaign was applied.
 */
using System;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views;

public class FreeThemeCampaignResult : ViewResult
{
  public Boolean IsApplied { get; set; }
}
