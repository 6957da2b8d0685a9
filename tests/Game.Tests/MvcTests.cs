using CastleLife.View;
using Common.Mvc;
using Life.Controller;
using Life.Model;
using Life.Unity.Application;
using Life.Unity.Controller.Module;
using Life.Unity.Model;
using Xunit;

namespace Game.Tests
{
    // The handler as UnityBootstrap builds it, with the game's view module (its proxy and commands).
    [Collection("Engine")]
    public class MvcTests
    {
        private static UnityViewModule ViewModule( IMvcHandler mvc, UpdateHandler updater, DefinitionManager definitions )
        {
            return new UnityViewModule( mvc, null, updater, null, definitions, null, null, null, null, null, new SettingManager(), null );
        }

        [Fact]
        public void NotificationRunsItsCommandAndReachesTheObservingMediator()
        {
            var updater = new UpdateHandler();
            MvcHandler mvc = UnityBootstrap.CreateMvcHandler( updater );
            ViewModule( mvc, updater, new DefinitionManager( 1u ) );
            var built = 0;
            var mediator = new UnityEnvironmentMediator( m => { built++; return null; } );
            mvc.GetView().RegisterMediator( mediator, "Main" );

            // The startup command has the view proxy announce the start; the environment mediator
            // builds its view component on the next update of the main thread.
            mvc.GetController().SendNotification( new UnityViewStartupFinishNotification() );
            Assert.Equal( 0, built );
            updater.Update( 0f );
            Assert.Equal( 1, built );

            // Once disposed, the mediator hears nothing more.
            mediator.Dispose();
            mvc.GetController().SendNotification( new UnityViewStartupFinishNotification() );
            updater.Update( 0f );
            Assert.Equal( 1, built );
        }

        [Fact]
        public void ProxyOfATypeIsTheOneRegistered()
        {
            var updater = new UpdateHandler();
            MvcHandler mvc = UnityBootstrap.CreateMvcHandler( updater );
            var definitions = new DefinitionManager( 1u );
            Assert.Null( mvc.Proxy<UnityViewProxy>() );

            var module = ViewModule( mvc, updater, definitions );
            Assert.Same( definitions, mvc.Proxy<UnityViewProxy>().Definitions );
            Assert.Same( mvc.Proxy<UnityViewProxy>(), mvc.Proxy<ViewProxy>() );

            module.Dispose();
            Assert.Null( mvc.Proxy<UnityViewProxy>() );
        }
    }
}
