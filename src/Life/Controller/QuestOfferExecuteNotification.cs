/*
 * Carries an offer item and a callback that takes a bool and a list of quest items.
 */
using System;
using System.Collections.Generic;
using Common.Mvc;
using Life.Model;
namespace Life.Controller
{
  public sealed class QuestOfferExecuteNotification : CustomControllerNotification<QuestOfferExecuteNotification>
  {
    public OfferItem OfferItem;
    public Action<bool, IList<QuestItem>> Callback;
  }
}
