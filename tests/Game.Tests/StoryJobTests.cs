using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Life.Controller;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.View;
using UnityEngine;
using Xunit;
using static Game.Tests.JobTests;

namespace Game.Tests
{
    // Citizen tasks and the story quest's confirmation, from the start (GameStart.Run).
    [Collection( "Engine" )]
    public class StoryJobTests
    {
        // The citizen task mediator registers the player's pedestrians (their definition's Limit); when the create-task
        // timer expires one of them gets a task with an offer; its icon selected, the task is locked and its prompt
        // opened; the prompt's Apply (UnityPromptMediator: a custom event owned by the task) executes the offer: its
        // reward is booked and the citizen is free again; the prompt's window sets up without an error.
        [Fact]
        public void CitizenGetsATaskAndDoingItBooksItsReward()
        {
            RunTests.LogsNoError( () => GameStart.Run( host =>
            {
                var mediator = host.Game.Mvc.GetView().GetMediators( "Load" ).Single( m => m is UnityCitizenTaskMediator );
                var tasks = (IDictionary<CharacterItem, ViewCitizenTaskEntity>)Field( Field( mediator, "citizenComponent" ), "tasksByCitizen" );
                Assert.Equal( 2, tasks.Count );
                var step = PlayerLoop.deltaTime;
                PlayerLoop.deltaTime = 1f;
                try { for ( var i = 0; i < 45 && tasks.Values.All( t => t == null ); i++ ) JobTests.Frames( 1 ); }
                finally { PlayerLoop.deltaTime = step; }
                JobTests.Frames( 3 );
                var task = tasks.Values.Single( t => t != null );
                Assert.True( task.D() );
                host.Game.Mvc.GetView().NotifyObservers( new UnityIngameIconSelectedNotification( null, task.CitizenOfferReceiver, null ) );
                JobTests.Frames( 3 );
                Assert.True( task.C() );
                var coins = JobTests.Amount( host, 12 );
                host.Game.Mvc.GetView().NotifyObservers( new UnityDefaultCustomEventNotification { Event = ViewEventAction.Apply, Owner = task } );
                JobTests.Frames( 10 );
                Assert.Equal( OfferState.Booked, task.a().OfferState );
                Assert.Equal( coins + 10, JobTests.Amount( host, 12 ) );
                Assert.All( tasks.Values, t => Assert.Null( t ) );
            } ) );
        }

        // A citizen's quest that awaits confirmation (1002, booked at the start) is offered: Unaccepted, and the citizen
        // story gives it its citizen; the quest book's Apply (StartSelectedQuestItemAction) starts it; its task done by
        // the task's offer, it yields; the Apply on its reward (ApplyStoryRewardAction) completes and rewards it.
        [Fact]
        public void CitizenQuestWaitsForTheOfferAndTheRewardToBeConfirmed()
        {
            GameStart.Run( host =>
            {
                var quest = JobTests.Player( host ).ItemManager.Quests.Single( q => q.Definition.Id == 1002 );
                var story = host.Game.Mvc.GetView().GetMediators( "Load" ).Single( m => m is UnityCitizenStoryMediator );
                void Apply() { JobTests.Send( host, new BehaviourFireEventRegisteredNotification { BehaviourActor = quest, BehaviourTreeEvent = new ApplyEvent() } ); JobTests.Frames( 5 ); }
                JobTests.Frames( 5 );
                Assert.Equal( QuestViewState.Unaccepted, quest.QuestViewState );
                Assert.True( ( (IDictionary)Field( story, "storyEntityTrees" ) ).Contains( quest ) );
                Apply();
                Assert.Equal( QuestViewState.Running, quest.QuestViewState );
                JobTests.Send( host, new QuestTaskOfferExecuteNotification { OfferItem = JobTests.Offer( host, 712 ), TaskDefinition = (TaskDefinition)JobTests.Player( host ).ItemManager.Definitions.Roots[1102], ParentQuestItem = quest } );
                JobTests.Frames( 10 );
                Assert.Equal( QuestViewState.Yield, quest.QuestViewState );
                var coins = JobTests.Amount( host, 12 );
                Apply();
                Assert.Equal( QuestViewState.Completed, quest.QuestViewState );
                Assert.Equal( coins + 10, JobTests.Amount( host, 12 ) );
            } );
        }
    }
}
