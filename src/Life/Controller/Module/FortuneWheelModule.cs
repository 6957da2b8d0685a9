/*
 * Hooks the fortune wheel startup into the controller and starts the wheel for a definition id.
 * The constructor registers FortuneWheelCommands for the startup notification id and Dispose
 * removes it, so startup notifications reach StartUp only between those two calls. StartUp finds
 * or books the demand item in the user's item manager, then registers a new
 * DemandFortuneWheelBehaviour for it.
 */
using Life.Controller.Module;
using Life.Model;
using Life.Controller;
using Common.Mvc;
using CastleLife.Controller;
using Life.Model.Data;
using System;
using Common.Linq;
using Common.Serialization;
using CastleLife.Controller.Behaviour;
using Common.Utility;
using Common.Collections;
using Common.Oven.Handler;
using Common.Oven;
using System.Collections.Generic;

namespace Life.Controller.Module
{
    public sealed class FortuneWheelModule : IModule, IDisposable
    {
        private IMvcHandler mvcHandler;

        private string userProxyName;

        public FortuneWheelModule(IMvcHandler mvcHandler, string userProxyName)
        {
            this.mvcHandler = mvcHandler;
            this.userProxyName = userProxyName;

            this.mvcHandler.GetController().RegisterCommand(FortuneWheelStartUpNotification.ID, new CastleLife.Controller.Commands.FortuneWheelCommands(this));
        }

        public void Dispose()
        {
            this.mvcHandler.GetController().RemoveCommand(FortuneWheelStartUpNotification.ID);
        }

        public void StartUp(uint entityDefinitionId)
        {
            var userProxy = this.mvcHandler.ModelHandler.RetrieveModelProxy(this.userProxyName) as IUserProxy;
            var fortuneWheelDemand = userProxy.ItemManager.m().C(entityDefinitionId);

            if(fortuneWheelDemand == null)
            {
                // The callback writes the booked item into fortuneWheelDemand. The registration
                // below sees it only if the callback runs before SendNotification returns;
                // otherwise it registers null.
                this.mvcHandler.GetController().SendNotification(new PlayerBookNotification{ DefinitionId = entityDefinitionId, Callback=(IList<RootItem> items) => { fortuneWheelDemand = items.FirstOrDefault() as DemandItem; }});
            }

            // Runs on every call, so each repeated startup registers another behaviour instance.
            this.mvcHandler.GetController().SendNotification(new BehaviourRegisterDemandNotification{ DemandItem=fortuneWheelDemand, Behaviour = new CastleLife.Controller.Behaviour.DemandFortuneWheelBehaviour(mvcHandler.GetController())});
        }
    }
}
