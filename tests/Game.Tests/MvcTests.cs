using System.Collections.Generic;
using Common.Mvc;
using Life.Controller;
using Life.Model;
using Xunit;

namespace Game.Tests
{
    public class MvcTests
    {
        private sealed class Actor : IBehaviourActor
        {
        }

        private sealed class TreeEvent : IBehaviourTreeEvent
        {
        }

        // Forwards each save request to the game's BehaviourProxy, which tells the view.
        private sealed class SaveCommand : SimpleCommand
        {
            public readonly List<IControllerNotification> Received = new List<IControllerNotification>();
            public IMvcHandler Mvc;
            public IBehaviourActor Actor;
            public IBehaviourTreeEvent TreeEvent;

            public override void Execute( IControllerNotification notification )
            {
                this.Received.Add( notification );
                this.Mvc.Proxy<BehaviourProxy>().A( this.Actor, this.TreeEvent );
            }
        }

        private sealed class FiredEventMediator : CustomMediator<FiredEventMediator>
        {
            public readonly List<IViewNotification> Received = new List<IViewNotification>();
            public int Registered;
            public int Removed;

            public override void RegisterNotificationInterests()
            {
                GetView().RegisterMediator( this, new[] { BehaviourFiredEventNotification.ID } );
            }

            public override void OnRegister()
            {
                this.Registered++;
            }

            public override void OnRemove()
            {
                this.Removed++;
            }

            public override void HandleNotification( IViewNotification notification )
            {
                this.Received.Add( notification );
            }
        }

        [Fact]
        public void NotificationRunsItsCommandAndReachesTheObservingMediator()
        {
            var mvc = new MvcHandler( null, null, null );
            mvc.ModelHandler.RegisterModelProxy( new BehaviourProxy() );
            var command = new SaveCommand { Mvc = mvc, Actor = new Actor(), TreeEvent = new TreeEvent() };
            mvc.GetController().RegisterCommand( ProgressSaveNotification.ID, command );
            var mediator = new FiredEventMediator();
            mvc.GetView().RegisterMediator( mediator, "Load" );

            var notification = new ProgressSaveNotification();
            mvc.GetController().SendNotification( notification );

            Assert.Same( mvc.GetController(), command.Controller );
            Assert.Equal( new IControllerNotification[] { notification }, command.Received );
            Assert.Equal( 1, mediator.Registered );
            var fired = Assert.IsType<BehaviourFiredEventNotification>( Assert.Single( mediator.Received ) );
            Assert.Same( command.Actor, fired.BehaviourActor );
            Assert.Same( command.TreeEvent, fired.BehaviourTreeEvent );
            Assert.Equal( new IViewMediator[] { mediator }, mvc.GetView().GetMediators( "Load" ) );

            // Once removed, the mediator hears nothing more; without its command the
            // notification is dropped.
            Assert.Same( mediator, mvc.GetView().RemoveView( mediator.GetName() ) );
            mvc.GetController().RemoveCommand( ProgressSaveNotification.ID );
            Assert.False( mvc.GetController().IsRegistered( ProgressSaveNotification.ID ) );
            mvc.GetController().SendNotification( new ProgressSaveNotification() );
            mvc.GetView().NotifyObservers( new BehaviourFiredEventNotification() );

            Assert.Single( command.Received );
            Assert.Single( mediator.Received );
            Assert.Equal( 1, mediator.Removed );
        }

        [Fact]
        public void ProxyOfATypeIsTheOneRegistered()
        {
            var mvc = new MvcHandler( null, null, null );
            Assert.Null( mvc.Proxy<BehaviourProxy>() );

            var proxy = new BehaviourProxy();
            mvc.ModelHandler.RegisterModelProxy( proxy );

            Assert.Same( proxy, mvc.Proxy<BehaviourProxy>() );
            Assert.Same( proxy, mvc.ModelHandler.RetrieveModelProxy( CustomProxy.NameOf( typeof( BehaviourProxy ) ) ) );
            Assert.True( mvc.ModelHandler.Exists<BehaviourProxy>() );

            mvc.ModelHandler.RemoveModelProxy<BehaviourProxy>();
            Assert.Null( mvc.Proxy<BehaviourProxy>() );
        }
    }
}
