using System.Collections;
using System.Linq;
using System.Reflection;
using CastleLife.View;
using Common.Mvc;
using Life.Controller;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.View;
using Xunit;
using static Game.Tests.JobTests;

namespace Game.Tests
{
    // Quests, rewards, citizens, tutorial and achievements from the start (GameStart.Run).
    [Collection( "Engine" )]
    public class QuestJobTests
    {
        private static QuestItem Quest( LifeHostBase host, uint id ) { return JobTests.Player( host ).ItemManager.Quests.Single( q => q.Definition.Id == id ); }

        // The behaviour pool's plain tick (BehaviourTickJob: BatchExecute with no event) for every quest.
        private static void Tick( LifeHostBase host )
        {
            foreach ( var quest in JobTests.Player( host ).ItemManager.Quests.ToArray() ) JobTests.Send( host, new BehaviourFireEventRegisteredNotification { BehaviourActor = quest } );
            JobTests.Frames( 3 );
        }

        // Achievement quests (DefaultAchievementBehaviour) finish their tasks by the observed stock, not by an offer;
        // the level achievement's task (10 experience) books its level and its reward popup is queued (UnityRewardMediator).
        [Fact]
        public void AchievementTasksFinishByStockAndTheLevelTaskRewards()
        {
            GameStart.Run( host =>
            {
                Tick( host );
                Assert.Empty( Quest( host, 1001 ).FinishedTaskIdsList );
                JobTests.Send( host, new PlayerBookNotification { DefinitionId = 104, Amount = 10 } );
                JobTests.Send( host, new PlayerBookNotification { DefinitionId = 14, Amount = 10 } );
                Tick( host );
                Assert.Contains( 1101u, Quest( host, 1001 ).FinishedTaskIdsList );
                Assert.Contains( 1104u, Quest( host, 1004 ).RewardedTaskIdsList );
                Assert.Equal( 2, JobTests.Amount( host, 100 ) );
                Assert.Single( (ICollection)Field( Mediator( host, "UnityRewardMediator" ), "rewardVOs" ) );
            } );
        }

        // The HUD's quest book button and a citizen's quest (CitizenStoryEntityBehaviourBase): the book and the item open.
        [Fact]
        public void QuestBookAndQuestItemOpen()
        {
            GameStart.Run( host =>
            {
                var mediator = Mediator( host, "UnityQuestMediator" );
                JobTests.PressHud( host, LifeViewMonoBehaviour.ButtonHudEventBase.HudEvent.OpenQuestBook );
                Notify( host, new UnityOpenQuestItemNotification { QuestItem = Quest( host, 1000 ), Asset = "Item" } );
                Assert.NotNull( Field( mediator, "viewBookComponent" ) );
                Assert.Single( (ICollection)Field( mediator, "itemViewComponents" ) );
            } );
        }

        // Tutorial: the market place quest (6653) running enables its step; finished by its observed stock (the
        // market place is owned), the step is dropped.
        [Fact]
        public void TutorialStepEndsWithItsQuest()
        {
            GameStart.Run( host =>
            {
                var tutorial = Mediator( host, "TutorialMediator", "" );
                var steps = (IDictionary)Field( tutorial, "configuration" );
                JobTests.Frames( 3 );
                Assert.Same( steps[6653u], Field( tutorial, "currentObserver" ) );
                Tick( host );
                Tick( host );
                Assert.Equal( QuestViewState.Completed, Quest( host, 6653 ).QuestViewState );
                Assert.False( steps.Contains( 6653u ) );
                Assert.Null( Field( tutorial, "currentObserver" ) );
            } );
        }

        // The HUD's achievements button (CDE Open "Achievements_Popup"): the popup opens.
        [Fact]
        public void AchievementsPopupOpens()
        {
            GameStart.Run( host =>
            {
                Notify( host, new UnityDefaultCustomEventNotification { Event = ViewEventAction.Open, Parameter = "Achievements_Popup" } );
                Assert.NotNull( Field( Mediator( host, "AchievementsMediator" ), "viewComponent" ) );
            } );
        }

        // A citizen of a quest (CitizenStoryBehaviourBase): CharacterModule creates it, checked against its
        // requirements; a citizen locked by level is created as such.
        [Fact]
        public void CitizenIsCreatedForItsQuestByItsRequirements()
        {
            GameStart.Run( host =>
            {
                var story = (UnityCitizenStoryMediator)Mediator( host, "UnityCitizenStoryMediator" );
                var roots = JobTests.Player( host ).ItemManager.Definitions.Roots;
                CharacterItem citizen = null, locked = null;
                JobTests.Send( host, new CharacterCreateSingleNotification { Definition = (CharacterDefinition)roots[1200], Owner = story, Callback = c => citizen = c } );
                JobTests.Send( host, new CharacterCreateSingleNotification { Definition = (CharacterDefinition)roots[1201], Owner = story, Callback = c => locked = c } );
                Assert.Equal( CharacterState.OK, citizen.CurrentLocation );
                Assert.Equal( CharacterState.NoRequirements, locked.CurrentLocation );
            } );
        }

        // The quest item's Buy on a task (UnityQuestItemViewComponent shows it for the task's own OfferQuestTask offer;
        // QuestBookBehaviourBase sends it) rests on that offer and its price: another offer is refused, the task's
        // offer that the player cannot pay finishes no task.
        [Fact]
        public void QuestTaskOfferNeedsTheTasksOfferAndItsPrice()
        {
            GameStart.Run( host =>
            {
                var (quest, task) = ( Quest( host, 1000 ), (TaskDefinition)JobTests.Player( host ).ItemManager.Definitions.Roots[1100] );
                var buy = task.GetOfferListByFamily( Family.OfferQuestTask ).Single();
                var coins = JobTests.Amount( host, 12 );
                Assert.Throws<QuestModuleException>( () => JobTests.Send( host, new QuestTaskOfferExecuteNotification { OfferItem = JobTests.Offer( host, 720 ), TaskDefinition = task, ParentQuestItem = quest } ) );
                Assert.Equal( coins, JobTests.Amount( host, 12 ) );
                while ( JobTests.Amount( host, 12 ) >= 50 ) JobTests.Send( host, new OfferExecuteNotification { OfferItem = JobTests.Offer( host, 701 ) } );
                JobTests.Send( host, new QuestTaskOfferExecuteNotification { OfferItem = JobTests.Offer( host, buy.Id ), TaskDefinition = task, ParentQuestItem = quest } );
                JobTests.Frames( 5 );
                Assert.Empty( quest.FinishedTaskIdsList );
            } );
        }

        // Tutorial sections: enabling the move tool's HUD section sets its own bit only; the certificate-deficiency
        // prompt button, which shows on its bit alone, stays off.
        [Fact]
        public void MoveToolSectionEnablesNoOtherSection()
        {
            var type = typeof( ApplicationViewMonoBehaviour.TutorialConditionBase );
            var flags = BindingFlags.NonPublic | BindingFlags.Static;
            var reset = type.GetMethod( "a", flags, null, System.Type.EmptyTypes, null );
            reset.Invoke( null, null );
            try
            {
                type.GetMethod( "A", flags, null, new[] { typeof( ApplicationViewMonoBehaviour.TutorialConditionBase.UISection[] ) }, null )
                    .Invoke( null, new object[] { new[] { ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.MoveToolHudButton } } );
                var mask = (int)type.GetField( "activeBitMask", flags ).GetValue( null );
                Assert.Equal( (int)ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.MoveToolHudButton, mask );
                Assert.Equal( 0, mask & (int)ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.PromptCertificateDeficiencyButton );
            }
            finally
            {
                reset.Invoke( null, null );
            }
        }

        class QuestGiverIcon : ApplicationViewMonoBehaviour.DialogueQuestGiverIconContainerBase { }

        // A quest giver's icon dialogue without a texture of its own completes at once.
        [Fact]
        public void QuestGiverIconWithoutATextureCompletesAtOnce()
        {
            var icon = new UnityEngine.GameObject( "questGiver" ).AddComponent<QuestGiverIcon>();
            var loaded = false;
            icon.OnLoadComplete += ( sender, e ) => loaded = true;
            icon.A( (UnityViewProxy)null );                              // NullReferenceException without the mend
            Assert.True( loaded );
            UnityEngine.Object.Destroy( icon.gameObject );
        }

        // Tutorial steps that set their target building (TutorialConditionBase's target) on start enable the section
        // of the button the step asks for, as the other steps do, so its condition shows on that building's popup.
        [Theory]
        [InlineData( "TutorialStepUpgradeSeriesBuilding", ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.InfoPopupUpgradeButton )]
        [InlineData( "TutorialStepBoostConstructing", ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.InfoPopupConstructionBoostButton )]
        [InlineData( "TutorialStepBoostProducing", ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.InfoPopupProducingBoostButton )]
        [InlineData( "TutorialStepBakeBread", ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.CraftingPopupProduceButton )]
        public void TutorialStepStartEnablesItsSection( string step, ApplicationViewMonoBehaviour.TutorialConditionBase.UISection section )
        {
            GameStart.Run( host =>
            {
                var type = typeof( ApplicationViewMonoBehaviour.TutorialConditionBase );
                var flags = BindingFlags.NonPublic | BindingFlags.Static;
                type.GetMethod( "a", flags, null, System.Type.EmptyTypes, null ).Invoke( null, null );
                var stepType = typeof( UnityHudMainMediator ).Assembly.GetType( "CastleLife.View.Tutorial." + step );
                var ids = System.Array.CreateInstance( typeof( UnityHudMainMediator ).Assembly.GetType( "CastleLife.View.TutorialStepBase+TargetDefinitionId" ), 2 );
                ids.SetValue( System.Enum.ToObject( ids.GetType().GetElementType(), 178L ), 0 );
                ids.SetValue( System.Enum.ToObject( ids.GetType().GetElementType(), 1609L ), 1 );
                var instance = System.Activator.CreateInstance( stepType, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { Mediator( host, "TutorialMediator", "" ), step.EndsWith( "SeriesBuilding" ) ? ids : ids.GetValue( 0 ) }, null );
                stepType.GetMethod( "A", BindingFlags.NonPublic | BindingFlags.Instance, null, System.Type.EmptyTypes, null ).Invoke( instance, null );
                var mask = (int)type.GetField( "activeBitMask", flags ).GetValue( null );
                type.GetMethod( "a", flags, null, System.Type.EmptyTypes, null ).Invoke( null, null );
                Assert.Equal( (int)section, mask & (int)section );
            } );
        }
    }
}
