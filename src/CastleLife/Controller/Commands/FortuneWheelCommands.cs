/*
 * Routes the fortune wheel startup notification to the module. When the notification id matches
 * FortuneWheelStartUpNotification.ID, its DefinitionId is passed to FortuneWheelModule.StartUp.
 */
using System;
using Life.Controller;
using Life.Controller.Module;
using Life.Model;
using Life.Model.Data;
using Common.Mvc;
using CastleLife.Controller;
using Common.Utility;
using Common.Linq;
using Common.Oven;
using Common.Oven.Handler;

namespace CastleLife.Controller.Commands
{
    public class FortuneWheelCommands : SimpleCommand
    {
        private FortuneWheelModule module;

        public FortuneWheelCommands(FortuneWheelModule m)
        {
            this.module = m;
        }

        public override void Execute(IControllerNotification notification)
        {
            // Other notification ids are ignored. For a matching id, the cast is expected to yield
            // a FortuneWheelStartUpNotification.
            if(notification.GetID().Equals(FortuneWheelStartUpNotification.ID))
            {
                var startUpNotification = notification as FortuneWheelStartUpNotification;
                module.StartUp(startUpNotification.DefinitionId);
            }
        }
    }
}
