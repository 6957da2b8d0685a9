/*
 * Opens a shutdown prompt when UnityAlertAndShutdownNotification arrives. When that prompt is
 * closed, it asks the controller to shut the view down. DisplayAlert tags the prompt with this
 * mediator as owner and configShutdownParameter as its first object parameter. The custom-event
 * branch acts only when both tags match, so events from other prompts or owners pass through
 * untouched.
 */
using System;
using Common.Mvc;
using Life.Controller;
using Life.Unity.Application;
using Life.Unity.Common.Mvc;
using Life.Unity.Controller.Module;
using Life.Unity.Model;
using Life.Unity.Utility;
using Life.Unity.View;
using Life.View;
using UnityEngine;

namespace CastleLife.View
{
    /// <summary>
    /// The body is empty; the type serves only to supply the ID that the mediator below registers
    /// for and compares against.
    /// </summary>
    public sealed class UnityAlertAndShutdownNotification : CustomViewNotification<UnityAlertAndShutdownNotification>
    {
    }

    public sealed class UnityAlertMediator : UnityMediator<UnityAlertMediator>
    {
        private readonly string configShutdownParameter = za.bhw.fz();
        private readonly string configShutdownPromptScene = za.bhw.GA();
        private readonly string configShutdownPromptIcon = za.bhw.Ga();

        public override void RegisterNotificationInterests()
        {
            this.GetView().RegisterMediator(this, new String[] { UnityAlertAndShutdownNotification.ID, UnityDefaultCustomEventNotification.ID });
        }

        public override void HandleNotification(IViewNotification notification)
        {
            if (notification.GetID() == UnityAlertAndShutdownNotification.ID)
            {
                this.DisplayAlert();
            }
            else if (notification.GetID() == UnityDefaultCustomEventNotification.ID)
            {
                var defaultDialogEventNotification = notification as UnityDefaultCustomEventNotification;

                // ObjectParameters[0] is the configShutdownParameter passed when the prompt was
                // opened in DisplayAlert. Both operands are strings, so != compares text, not
                // references.
                if (this != defaultDialogEventNotification.Owner || configShutdownParameter != defaultDialogEventNotification.ObjectParameters[0] as String)
                {
                    return; // Just handle his alert notifications
                }

                switch (defaultDialogEventNotification.Event)
                {
                    case ViewEventAction.Close:
                        // Only Close leads to shutdown; any other prompt event falls out of the
                        // switch with no effect.
                        this.GetController().SendNotification(new UnityViewShutdownInvokeNotification());
                        break;

                        // Skip other possible events
                }
            }
        }

        private void DisplayAlert()
        {
            this.GetView().NotifyObservers(
                new UnityOpenPromptNotification(
                    new UnityPromptSimpleViewComponent(this, this.Facade, configShutdownPromptScene, configShutdownPromptIcon),
                    this,
                    configShutdownParameter
                )
            );
        }
    }
}
