/*
 * Creates the environment view component lazily, once the view reports that it has started. The
 * mediator registers interest only in the ViewStartedNotification ID and then calls the injected
 * factory with itself. OnRegister reports the mediator as loaded straight away, before that
 * component exists.
 */
using System;
using Common.Mvc;
using Life.Model;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using UnityEngine;

namespace CastleLife.View
{
  public sealed class UnityEnvironmentMediator : UnityMediator<UnityEnvironmentMediator>
  {
    private readonly Func<IUnityModuleMediator, UnityEnvironmentViewComponent> viewComponentDelegate;
    private UnityEnvironmentViewComponent viewComponent;

    public UnityEnvironmentMediator(Func<IUnityModuleMediator, UnityEnvironmentViewComponent> createViewComponent)
    {
      this.viewComponentDelegate = createViewComponent;
    }

    public override void RegisterNotificationInterests()
    {
      ((CustomMediator<UnityEnvironmentMediator>) this).GetView().RegisterMediator((IViewMediator) this, new string[1]
      {
        CustomNotificationBase<ViewStartedNotification>.ID
      });
    }

    public override void HandleNotification(IViewNotification notification)
    {
      // All other notification IDs are ignored.
      if (((INotification) notification).GetID() != CustomNotificationBase<ViewStartedNotification>.ID)
        return;
      // Each start notification calls the factory again and replaces the stored component
      // reference.
      this.viewComponent = this.viewComponentDelegate((IUnityModuleMediator) this);
    }

    public override void OnRegister()
    {
      this.Loaded();
    }

    public override void OnRemove()
    {
    }
  }
}
